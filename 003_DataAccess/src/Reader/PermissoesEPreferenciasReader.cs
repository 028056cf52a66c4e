/*
 * Gathers two things into one DTO: the profile's functionality permissions, read through the
 * permission reader, and the user's column visibility preferences.
 */
using System.Linq;
using DataAccess.Entity;
using DataTransfer.DTO;

namespace DataAccess.Reader
{
    public class PermissoesEPreferenciasReader : BasicReader
    {
        /// <summary>
        /// The permissions of the profile and the user's column preferences, by view and column.
        /// </summary>
        public PermissoesEPreferenciasDTO Consulta(int idUsuario, int idPerfil)
        {
            // Permissions come from a new reader instance. Preferences are sorted by view, then
            // column, and a user without any gets an empty list.
            return new PermissoesEPreferenciasDTO
            {
                Permissoes = new PermissaoPorFuncionalidadeReader().ListaPermissoesDoPerfil(idPerfil),
                Preferencias = Db.GetTable<PreferenciaDeColunaEntity>().Cast<PreferenciaDeColunaEntity>()
                    .Where(p => p.IdUsuario == idUsuario).OrderBy(p => p.NomeDaView).ThenBy(p => p.NomeDaColuna)
                    .Select(p => new PreferenciaDeUsuarioDTO { NomeDaView = p.NomeDaView, NomeDaColuna = p.NomeDaColuna, IsVisivel = p.IsVisivel }).ToList()
            };
        }
    }
}
