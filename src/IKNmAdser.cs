/*
 * Declares the COM-visible contract that KNmAdser implements alongside IAppServer. COM clients use
 * it to set the server endpoint, log in and call the remaining operations, passing variant-typed
 * object arguments.
 */
namespace KNmAdserBD
{
    using System.Runtime.InteropServices;

    [ComVisible(true), Guid("CD21F402-26DE-4EFF-90C6-30E2039B959A")]
    public interface IKNmAdser
    {
        #region Apertura y consultas sobre los Server Providers
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Returns an int status. KNmAdser treats 1 as a failed login, and p_txtError then carries
        /// the reason.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }
}
