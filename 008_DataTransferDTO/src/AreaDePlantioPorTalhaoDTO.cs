/*
 * Holds a farm and agricultural-year selection plus a list of plots with their usable and
 * per-season planting areas. Each top-level setter stores a new value and passes the property name
 * to NotificarAlteracao. It returns early without notifying when the value is unchanged.
 */
using System;
using System.Collections.Generic;
namespace DataTransfer.DTO
{
    public class AreaDePlantioPorTalhaoDTO : DTOBase
    {
        private int anoAgricola;
        public int IdAnoAgricola
        {
            get { return anoAgricola; }
            set
            {
                // Returning before assignment means setting the same year twice raises one
                // notification, not two.
                if (anoAgricola == value) 
                    return;

                anoAgricola = value;
                NotificarAlteracao("IdAnoAgricola");
            }
        }

        private int fazenda;
        public int IdFazenda
        {
            get { return fazenda; }
            set
            {
                if (fazenda == value) 
                    return;

                fazenda = value;
                NotificarAlteracao("IdFazenda");
            }
        }

        private List<Talhao> talhoes;
        public List<Talhao> Talhoes
        {
            get { return talhoes; }
            set
            {
                // List<T> does not override Equals, so this compares references: adding or
                // removing plots in the existing list raises no notification, only assigning a
                // different list does.
                if (object.Equals(talhoes, value)) 
                    return;

                talhoes = value;
                NotificarAlteracao("Talhoes");
            }
        }

        /// <summary>
        /// Plain auto-properties: edits to a plot's fields never reach NotificarAlteracao.
        /// </summary>
        public class Talhao
        {
            public int Id { get; set; }
            public string Codigo { get; set; }
            public string Nome { get; set; }
            public decimal AreaUtil { get; set; }
            public decimal AreaDePlantioInverno { get; set; }
            public decimal AreaDePlantioVerao { get; set; }
            public decimal AreaDePlantioSafrinha { get; set; }

            public string Descricao
            {
                get
                { 
                    // Equal code and name are shown once, e.g. Codigo "T1", Nome "T1", AreaUtil
                    // 1234.5 gives "T1 (1,234.50 ha)" under an en-US culture, otherwise "T1 Sede
                    // (1,234.50 ha)"; separators follow the current culture.
                    if (Codigo == Nome)
                        return string.Format("{0} ({1:#,##0.00} ha)", Codigo, AreaUtil);

                    return string.Format("{0} {1} ({2:#,##0.00} ha)", Codigo, Nome, AreaUtil);
                }
            }
        }
    }
}
