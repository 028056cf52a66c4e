using Domain.interfaces;

namespace Domain.service
{
    /// <summary>
    /// Base of the domain services: the repository each one works through, set by its constructor.
    /// </summary>
    public abstract class BasicService
    {
        protected IRepositorio repositorio;
    }
}
