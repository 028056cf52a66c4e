using System;
using System.Collections.Generic;
using Domain.Integracao;

namespace Domain.interfaces
{
    public interface IParametrosDeIntegracaoFrotasRepository
    {
        /// <summary>
        /// Null when never saved.
        /// </summary>
        ParametrosDeIntegracaoFrotasBO ConsultaParametros();

        /// <summary>
        /// Saves the single row and replaces the rules.
        /// </summary>
        void SalvaParametros(ParametrosDeIntegracaoFrotasBO parametros);
    }

    public interface ILeituraFrotasRepository
    {
        /// <summary>
        /// When the last read ran; null before the first.
        /// </summary>
        DateTime? DataDaUltimaLeitura();

        void SalvaLeitura(LeituraFrotasBO leitura);

        void SalvaExcecao(ExcecaoFrotasBO excecao);

        /// <summary>
        /// The open exceptions among the ids.
        /// </summary>
        List<ExcecaoFrotasBO> ListaExcecoes(IEnumerable<int> idsExcecoes);

        void ResolveExcecao(int idExcecao);
    }

    public interface IImportacaoDeDadosRepository
    {
        void Salva(ImportacaoDeDadosBO importacao);
    }

    public interface IExportacaoDeDadosRepository
    {
        void Salva(ExportacaoDeDadosBO exportacao);
    }
}
