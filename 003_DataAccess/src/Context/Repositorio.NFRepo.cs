/*
 * Exposes the outgoing invoice repository, created on the first read of NotasFiscaisDeSaida and
 * cached in notasFiscaisDeSaida for later reads.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private NotaFiscalDeSaidaRepository notasFiscaisDeSaida;

        public INotaFiscalDeSaidaRepository NotasFiscaisDeSaida
        {
            get
            {
                return notasFiscaisDeSaida ?? (notasFiscaisDeSaida = new NotaFiscalDeSaidaRepository());
            }
        }
    }
}
