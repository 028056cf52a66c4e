/*
 * Holds a set of dates, integer identifiers, names and one optional identifier as a
 * DTOBase-derived object that reports changes to its properties. Every setter compares the
 * incoming value with its backing field and returns early when they are equal. Otherwise it stores
 * the value and calls NotificarAlteracaoDePropriedade with the matching PropertyNames entry, so
 * assigning the same value repeatedly raises at most one notification.
 */
using System;

namespace DataTransfer.DTO {

    public  class TributosDaFolhaDTO :DTOBase   {

        /// <summary>
        /// Fields keep their defaults until set: DateTime.MinValue for the dates, 0 for the ints
        /// and null for the strings and IdUnidadeDeNegocio; these defaults are in place without any
        /// notification.
        /// </summary>
        public TributosDaFolhaDTO () {
        }

        DateTime  dataDeLancamento;

        public DateTime  DataDeLancamento {
            get => dataDeLancamento;
            // DateTime.Equals compares ticks only, so a value that differs just in Kind, such as
            // Utc versus Local with the same ticks, counts as unchanged and notifies nothing.
            set { if ( DateTime .Equals (dataDeLancamento, value))return; 
            dataDeLancamento = value;
             // The field is written before the notification, so a handler that reads the property
             // sees the new value.
             NotificarAlteracaoDePropriedade (PropertyNames.DataDeLancamento); } 
            }
                    

        DateTime  dataDeReferencia;

        public DateTime  DataDeReferencia {
            get => dataDeReferencia;
            set { if ( DateTime .Equals (dataDeReferencia, value))return; 
            dataDeReferencia = value;
             NotificarAlteracaoDePropriedade (PropertyNames.DataDeReferencia); } 
            }
                    

        int  idAnoAgricola;

        public int  IdAnoAgricola {
            get => idAnoAgricola;
            set { if ( idAnoAgricola == value)return; 
            idAnoAgricola = value;
             NotificarAlteracaoDePropriedade (PropertyNames.IdAnoAgricola); } 
            }
                    

        string  nomeDoAnoAgricola;

        public string  NomeDoAnoAgricola {
            get => nomeDoAnoAgricola;
            // The ordinal comparison is case-sensitive, so changing "a" to "A" notifies; null to
            // null does not notify, but null to an empty string does.
            set { if ( string .Equals (nomeDoAnoAgricola, value, StringComparison.Ordinal))return; 
            nomeDoAnoAgricola = value;
             NotificarAlteracaoDePropriedade (PropertyNames.NomeDoAnoAgricola); } 
            }
                    

        int  idEmpresa;

        public int  IdEmpresa {
            get => idEmpresa;
            set { if ( idEmpresa == value)return; 
            idEmpresa = value;
             NotificarAlteracaoDePropriedade (PropertyNames.IdEmpresa); } 
            }
                    

        string  matriculaCEI;

        public string  MatriculaCEI {
            get => matriculaCEI;
            set { if ( string .Equals (matriculaCEI, value, StringComparison.Ordinal))return; 
            matriculaCEI = value;
             NotificarAlteracaoDePropriedade (PropertyNames.MatriculaCEI); } 
            }
                    

        int  idCentroDeCusto;

        public int  IdCentroDeCusto {
            get => idCentroDeCusto;
            set { if ( idCentroDeCusto == value)return; 
            idCentroDeCusto = value;
             NotificarAlteracaoDePropriedade (PropertyNames.IdCentroDeCusto); } 
            }
                    

        string  nomeDoCentroDeCusto;

        public string  NomeDoCentroDeCusto {
            get => nomeDoCentroDeCusto;
            set { if ( string .Equals (nomeDoCentroDeCusto, value, StringComparison.Ordinal))return; 
            nomeDoCentroDeCusto = value;
             NotificarAlteracaoDePropriedade (PropertyNames.NomeDoCentroDeCusto); } 
            }
                    

        int?  idUnidadeDeNegocio;

        public int? IdUnidadeDeNegocio {
            get => idUnidadeDeNegocio;
            // Nullable.Equals treats two nulls as equal and null versus 0 as different, so
            // clearing a stored 0 to null notifies.
            set { if ( Nullable .Equals (idUnidadeDeNegocio, value))return; 
            idUnidadeDeNegocio = value;
             NotificarAlteracaoDePropriedade (PropertyNames.IdUnidadeDeNegocio); } 
            }
                    

        DateTime  dataDeVencimento;

        public DateTime  DataDeVencimento {
            get => dataDeVencimento;
            // Resetting this date to DateTime.MinValue after a real date has different ticks, so
            // it notifies like any other change.
            set { if ( DateTime .Equals (dataDeVencimento, value))return; 
            dataDeVencimento = value;
             NotificarAlteracaoDePropriedade (PropertyNames.DataDeVencimento); } 
            }
            
    }
}
