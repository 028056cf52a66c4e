/*
 * Reads raw-material entries for packing houses, either as a full list or as a single entry looked
 * up by id.
 */
using DataTransfer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace DataAccess.Reader
{
    public partial class EntradaDeMateriaPrimaPackingReader : BasicReader
    {
        public List<EntradaDeMateriaPrimaPackingDTO> ListaEntradas()
        {
            return QueryEntradas.Select(entrada => entrada).ToList();
        }

        public EntradaDeMateriaPrimaPackingDTO ConsultaEntrada(int idEntrada)
        {
            // Returns the default value when no entry has the given id.
            return QueryEntradas.Where(entrada => entrada.Id == idEntrada).FirstOrDefault();
        }
    }
}
