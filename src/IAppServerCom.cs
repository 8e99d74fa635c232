using System;
using System.Runtime.InteropServices;

namespace KNmPlbrsBD
{
    /// <summary>
    /// COM-visible set of business operations offered on top of the IAppServer provider calls.
    /// Changing its method order or signatures breaks compiled callers that bind to it.
    /// </summary>
    [ComVisible(true)]
    [Guid("848161F7-EF59-4B14-B334-B76C479E3F7C")]

    public interface IAppServerCom
    {

        #region Metodos Negocios WCF

        /// <summary>
        /// Permite hacer la conexion inicial con el servidor de aplicaciones.
        /// </summary>
        /// <param name="pStServidor">Host y puerto del servidor de aplicaciones.</param>
        /// <param name="pStServicio">Nombre del servicio en ese servidor.</param>
        void Set_Appserver(string pStServidor, string pStServicio);

        //Proceso cargar Programa
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        //Metodo generico para grabar
        int Generic(object pDataIN, out object pDataOUT);

        /// <summary>
        /// Returns the server's clock, not the local one.
        /// </summary>
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// The int result and error text come straight from the server.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion

    }

}
