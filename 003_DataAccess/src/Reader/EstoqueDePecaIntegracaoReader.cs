/*
 * Declares a reader type deriving from BasicReader that adds no members of its own.
 */
using Domain;

namespace DataAccess.Reader
{
    public class EstoqueDePecaIntegracaoReader : BasicReader
    {
        #region properties

        #endregion

        #region constructor

        /// <summary>
        /// Only BasicReader's parameterless constructor runs here.
        /// </summary>
        public EstoqueDePecaIntegracaoReader()
        {
        }

        #endregion
    }
}
