/*
 * Looks up an installed certificate by serial number, searching the current user's personal store
 * before the local machine's and returning the first match. RecuperaCertificado cleans and checks
 * the serial, passes it to buscaCertificadoPeloNumeroDeSerie, and throws when that returns null;
 * on success it also sets the TLS protocol flags.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Security;

namespace Infra.Security
{
    public class CertificadoDigitalService
    {
        /// <summary>
        /// * @Necessário Informar o número de Série do Certificado digital.
        /// * O certificado digital deve estar instalado no computador para que se execute esse método.
        /// </summary>
        public X509Certificate2 RecuperaCertificado(string numeroCertificadoNFSe)
        {
            if (numeroCertificadoNFSe == null)
                throw new Exception("Para esta operação é necessário um Certificado Digital.\nApós sua instalação neste computador, informe seu número de série na tela de cadastro da empresa!");

            // Only spaces are removed, so "12 ab 3c" becomes "12ab3c". Other separators such as
            // colons or tabs stay in the serial and prevent a match.
            numeroCertificadoNFSe = numeroCertificadoNFSe.Replace(" ", "");
            // A serial made only of spaces ends up here and gets the same message as a null one.
            if (numeroCertificadoNFSe.Length == 0)
                throw new Exception("Para esta operação é necessário um Certificado Digital.\nApós sua instalação neste computador, informe seu número de série na tela de cadastro da empresa!");

            var cert = buscaCertificadoPeloNumeroDeSerie(numeroCertificadoNFSe);

            if (cert == null)
                throw new Exception("Certificado " + numeroCertificadoNFSe + " não localizado!");

            // This changes ServicePointManager for the whole process, not only for this
            // certificate, and runs only after a certificate was found.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                | SecurityProtocolType.Tls11
                | SecurityProtocolType.Tls12;

            return cert;
        }

        private X509Certificate2 buscaCertificadoPeloNumeroDeSerie (string numeroDeSerie)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);

            X509Certificate2Enumerator certificatesEnum = store.Certificates.GetEnumerator();

            while (certificatesEnum.MoveNext())
            {
                X509Certificate2 certificateIteration = certificatesEnum.Current;

                // The case-insensitive comparison lets a serial typed in lowercase match
                // SerialNumber.
                if (string.Compare(certificateIteration.SerialNumber, numeroDeSerie, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return certificateIteration;
            }

            // This store is reached only when nothing matched in CurrentUser, so a user
            // certificate wins over a machine certificate with the same serial.
            X509Store store_maquina = new X509Store (StoreName.My, StoreLocation.LocalMachine);
            store_maquina.Open(OpenFlags.OpenExistingOnly);

            certificatesEnum = store_maquina.Certificates.GetEnumerator();

            while(certificatesEnum.MoveNext())
            {
                X509Certificate2 certificateIteration = certificatesEnum.Current;

                if (string.Compare (certificateIteration.SerialNumber, numeroDeSerie, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return certificateIteration;
                }
            } // while

            return null;
        }
    }
}
