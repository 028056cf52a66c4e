namespace VeldeVik.services
{
    /// <summary>
    /// Host of Service.initHosts whose operations belong to the larger program; here it answers
    /// only the version check (IVersaoDoServico).
    /// </summary>
    public class FinanceiroService2 : IVersaoDoServico
    {
        public string ConsultaVersaoDoServico()
        {
            return new AutenticacaoService().ConsultaVersaoDoServico();
        }
    }
}
