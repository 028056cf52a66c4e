/*
 * Adds to Repositorio the column-preference repository, built on the first read of
 * PreferenciasDeColunas and returned again on every later read of the same Repositorio.
 */
using DataAccess.Repository;
using Domain.interfaces;

namespace DataAccess.Context
{
    public partial class Repositorio
    {
        private PreferenciaDeColunaRepository preferenciasDeColunas;

        public IPreferenciaDeColunaRepository PreferenciasDeColunas
        {
            get
            {
                return preferenciasDeColunas ?? (preferenciasDeColunas = new PreferenciaDeColunaRepository());
            }
        }
    }
}
