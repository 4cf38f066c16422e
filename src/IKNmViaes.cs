/*
 * Declares the COM interface, with a fixed GUID, for the operations that COM clients call by name:
 * login, server date, program lookup and SQL execution. KNmViaes implements it by forwarding each
 * member to the WCF service channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmViaesBD
{
    [ComVisible(true)]
    [Guid("A37E017E-0FD3-46A2-A6E1-6235E1C83C75")]
    public interface IKNmViaes
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
    }
}
