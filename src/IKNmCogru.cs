/*
 * Declares the COM contract that KNmCogru implements by forwarding each call to a WCF channel and
 * turning failures into COMException.
 */
using System;

using System.Runtime.InteropServices;
using System.Security;
using Midas;


namespace KNmCogruBD
{
    [ComVisible(true)]
    [Guid("749A44AB-CD53-4645-849F-4316AD317E94")]
    public interface IKNmCogru
    {
        /// <summary>
        /// Must run first, since it builds the channel that every other method calls through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A result of 1 means failure; its input is kept and replayed to log in again after a
        /// reconnect.
        /// </summary>
        int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
