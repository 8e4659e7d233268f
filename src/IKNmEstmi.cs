/*
 * Declares the COM-visible contract, with a fixed interface GUID, through which COM clients set
 * the server address, log in and call the remote operations. KNmEstmi implements it by forwarding
 * each call to a WCF channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;



namespace KNmEstmiBD
{
 [ComVisible(true)]
 [Guid("2E3CB177-EF5D-47BE-A414-46AF6A92DD64")]
public interface IKNmEstmi
    {
        void Set_Appserver(string host, string port);

        //Login de Conexión
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
