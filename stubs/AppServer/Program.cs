// Stand-in for the application server: hosts KNmPlbrsWCF on net.tcp://localhost:PORT/KNmPlbrsWCF.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KNmPlbrsBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        #region Main

        public static void Main(string[] args)
        {
            string port = (args.Length > 0) ? args[0] : "8523";
            ServiceHost host = new ServiceHost(typeof(KNmPlbrsWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmPlbrsWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmPlbrsWCF");
            endpoint.Behaviors.Add(new MonoDispatchBehavior());
            host.Open();
            Console.WriteLine("Listening on " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        #endregion
    }
}
