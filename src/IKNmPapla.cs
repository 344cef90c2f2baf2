using System;
using System.Runtime.InteropServices;
namespace KNmPaplaBD
{
    /// <summary>
    /// COM-visible contract. The GUID and the member order form the binary interface existing
    /// callers are bound to.
    /// </summary>
    [Guid("73A9F48D-644E-4245-9ACF-075205F1B825")]
    [ComVisible(true)]
    public interface IKNmPapla
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel they use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Login del programa
        /// </summary>
        /// <param name="p_data_in"> Arreglo: Nombre Programa, Version, Función Hash</param>
        /// <param name="p_data_out">Arreglo: Tipo Propietario (admin, usuario, op...), Nombre Propietario, Código Empresa, Código Usua, Nombre Empresa, Nombre Impresora, Cambio Hora Verano, Separador Coma CSV</param>
        /// <param name="p_txtError">Mensade de error</param>
        /// <returns>1/0</returns>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);



        /// <summary>
        /// Metodo generico de acceso al Server
        /// </summary>
        /// <param name="pDataIN">0 GestionProgramas
        /// 1 BuscarPathPrograma
        /// 2 Ruta Base BASE_SIS
        /// 3 Ruta Programas PROGRAMAS
        /// 4 Texto Error NUMERO DE ERROR
        /// 5 GrabarExcepcionEnviarMail
        /// 6 NOMBRE_CONECCION_FG
        /// 7 NOMBRE_CONECCION_BD
        /// 8 BuscarNombreProgramaDesdeBD
        /// 9 TIENE_ACCESO_AL_PROGRAMA
        /// 10 BUSCAR_PARAMETROS_SERVER
        /// 11 FECHA_SERVER
        /// 12 DETERMINA_MODALIDAD_AUTENTICACION
        /// 13 TIENE_ACCESO_A_PROGRAMA_POR_BD
        /// 14 AUTENTICAR_USUARIO
        /// 15 AUTENTICAR_USUARIO_APLICACION
        /// 16 GET_CODIGO_MAQUINA
        /// 17 PRODUCTO_ACTIVO
        /// 18 GET_URL_MAIL_SERVICE
        /// 19 CARGA_LISTA_ENLACES_PORTAL
        /// 20 IMPRIME_CODIGO_QR
        /// 21 GET_PARAMETROS_CODIGO_QR
        /// 22 GENERA_NUMERO_CERTIFICADO
        /// 23 GET_FORMATO_FECHA_COD
        /// 24 GET_FORMATO_FECHA_LARG
        /// 25 BUSCAR_NOMBRE_PROGRAMA_LICENCIA
        /// 26 BUSCAR_NOMBRE_PROGRAMA
        /// 27 BUSCAR_DIRECTORIO_PROGRAMAS
        /// 28 BUSCAR_CONEXION_PRODUCTIVO
        /// </param>
        /// <param name="pDataOUT"></param>
        /// <returns>1 exito
        /// 2 SERVER
        /// 0 error</returns>
        int Generic(object pDataIN, out object pDataOUT);


        /// <summary>
        /// Returns the server's date and time. Connection loss or a timeout raises a COMException
        /// with the inactivity text; there is no retry.
        /// </summary>
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        /// <summary>
        /// pArrPrograma must be an object[]. The result array comes back through pDataOUT.
        /// </summary>
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        /// <summary>
        /// pDataIN must be an object[]; any other type is reported as a COMException.
        /// </summary>
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// Returns the server's code, with the result rows in pDataOUT and the error text in
        /// pStError. It reconnects and retries once on connection loss or timeout.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
