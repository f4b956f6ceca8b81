/*
 * COM-visible interface through which COM clients reach the non-provider calls of KNmCinct. Each
 * member mirrors an operation of the WCF service contract, but takes loosely typed object values
 * so variants can be passed. KNmCinct casts those values to object arrays.
 */
using System;
namespace KNmCinctBD
{
    [System.Runtime.InteropServices.Guid("9BEC4AFC-8814-4B77-8CCD-6ECEAE9B21F8")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IKNmCinct
    {
        /// <summary>
        /// Must run before any other member, because it creates the channel that all of them call.
        /// </summary>
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
