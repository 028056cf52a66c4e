/*
 * Reader on BasicReader that creates a stock-by-location report DTO in a private field.
 */
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class RelatorioDeEstoquePorLocalReader : BasicReader
    {
        private readonly RelatorioDeEstoquePorLocalDTO relatorio = new RelatorioDeEstoquePorLocalDTO();
    }
}
