/*
 * Reader type with no members of its own beyond BasicReader's.
 */
using DataAccess.NovaCamada.Generica;

namespace DataAccess.Reader
{
    public class FazendaReader: BasicReader
    {
    }
}
