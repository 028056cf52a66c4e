/*
 * Reads the latest event for an origin string and saves events one at a time.
 */
using Domain.BRANELORSmart;

namespace Domain.interfaces
{
    public interface IEventoBRANELORSmartRepository
    {
        EventoBRANELORSmartBO ConsultaUltimoEvento(string origem);

        void SalvaEvento(EventoBRANELORSmartBO evento);
    }
}
