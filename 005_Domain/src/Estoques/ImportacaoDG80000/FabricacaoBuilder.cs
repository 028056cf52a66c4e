/*
 * Collects the fields of a production run through chained calls and turns them into a FabricacaoBO
 * only when Build is called. Product and raw-material names are looked up through the repository
 * as soon as they are given, so an unknown name fails at that call. Only their ids are kept, and
 * raw materials wait in a private pending list until Build. Build checks the required fields in a
 * fixed order before creating anything, then gives each raw material the product's storage
 * location and no lot. The setter calls may come in any order, but all of them must come before
 * Build.
 */
using System;
using System.Collections.Generic;
using Domain.interfaces;

namespace Domain.Estoques.ImportacaoDG80000
{
    /// <summary>
    /// Constrói a fabricação a partir dos dados do arquivo do DG8000.
    /// Os nomes do produto e das matérias primas são resolvidos no repositório.
    /// Não persiste a fabricação.
    /// </summary>
    public class FabricacaoBuilder
    {
        /// <summary>
        /// The one repository used for the name lookups and handed to the built FabricacaoBO; the
        /// constructor rejects null.
        /// </summary>
        private readonly IRepositorio repositorio;
        /// <summary>
        /// Nullable so Build can tell a date that was never given apart from any real date.
        /// </summary>
        private DateTime? data;
        private string numeroProducao;
        /// <summary>
        /// Stays 0 until ComProduto succeeds; Build treats 0 or less as no product given.
        /// </summary>
        private int idProduto;
        /// <summary>
        /// Nullable like data, and Build also rejects zero and negatives, so ComQuantidade(0) is
        /// accepted here but fails in Build.
        /// </summary>
        private decimal? quantidade;
        /// <summary>
        /// 0 means not given; Build uses this one value for the product and for every raw material.
        /// </summary>
        private int idLocalDeArmazenagem;
        /// <summary>
        /// Filled in call order by AdicionaMateriaPrima; nothing merges entries, so adding the same
        /// item twice leaves two entries.
        /// </summary>
        private readonly List<MateriaPrimaPendente> materiasPrimas = new List<MateriaPrimaPendente>();

        public FabricacaoBuilder(IRepositorio repositorio)
        {
            this.repositorio = repositorio ?? throw new ArgumentNullException(nameof(repositorio));
        }

        public FabricacaoBuilder ComData(DateTime data)
        {
            this.data = data;
            return this;
        }

        public FabricacaoBuilder ComNumeroProducao(string numeroProducao)
        {
            this.numeroProducao = numeroProducao;
            return this;
        }

        /// <summary>
        /// Throws at once when the name has no match, which stops the chain before Build; a second
        /// call replaces the earlier product id.
        /// </summary>
        public FabricacaoBuilder ComProduto(string nomeDoProduto)
        {
            var produto = repositorio.ItensDeEstoque.Consulta(nomeDoProduto);
            if (produto == null)
            {
                throw new Exception("Produto " + nomeDoProduto + " não encontrado!");
            }
            produto.Repositorio = produto.Repositorio ?? repositorio;
            idProduto = produto.Id;
            return this;
        }

        public FabricacaoBuilder ComQuantidade(decimal quantidade)
        {
            this.quantidade = quantidade;
            return this;
        }

        public FabricacaoBuilder ComLocalDeArmazenagem(int idLocalDeArmazenagem)
        {
            this.idLocalDeArmazenagem = idLocalDeArmazenagem;
            return this;
        }

        /// <summary>
        /// Each call resolves one name and appends it; the quantity is stored as given, and neither
        /// this method nor Build checks its sign.
        /// </summary>
        public FabricacaoBuilder AdicionaMateriaPrima(string nomeDoItem, decimal quantidade)
        {
            var item = repositorio.ItensDeEstoque.Consulta(nomeDoItem);
            if (item == null)
            {
                throw new Exception("Matéria prima " + nomeDoItem + " não encontrada!");
            }
            item.Repositorio = item.Repositorio ?? repositorio;
            materiasPrimas.Add(new MateriaPrimaPendente {IdItemDeEstoque = item.Id, Quantidade = quantidade});
            return this;
        }

        public FabricacaoBO Build()
        {
            // The checks stop at the first failure, so with nothing set the error is about the
            // date.
            if (data == null)
            {
                throw new Exception("Data da fabricação não informada!");
            }
            if (idProduto <= 0)
            {
                throw new Exception("Produto da fabricação não informado!");
            }
            if (quantidade == null || quantidade.Value <= 0)
            {
                throw new Exception("Quantidade do produto deve ser maior que zero!");
            }
            if (idLocalDeArmazenagem <= 0)
            {
                throw new Exception("Local de armazenagem não informado!");
            }
            if (materiasPrimas.Count == 0)
            {
                throw new Exception("A fabricação deve ter ao menos uma matéria prima!");
            }

            // Both the product and the raw materials are created with a null lot id.
            var fabricacao = new FabricacaoBO
            {
                Repositorio = repositorio,
                Data = data.Value,
                NumeroProducao = numeroProducao,
                IdProduto = idProduto,
                IdLocalDeArmazenagemDoProduto = idLocalDeArmazenagem,
                IdLoteDeProduto = null,
                QuantidadeDeProduto = quantidade.Value
            };

            // Each raw material is taken from the product's storage location, not from a location
            // of its own.
            foreach (var materia in materiasPrimas)
            {
                fabricacao.AdicionaMateriaPrima(new FabricacaoBO.MateriaPrimaBO
                {
                    IdItemDeEstoque = materia.IdItemDeEstoque,
                    IdLocalDeArmazenagem = idLocalDeArmazenagem,
                    IdLote = null,
                    Quantidade = materia.Quantidade
                });
            }

            return fabricacao;
        }

        /// <summary>
        /// Holds a resolved raw material until Build creates the production object it is added to.
        /// </summary>
        private class MateriaPrimaPendente
        {
            public int IdItemDeEstoque { get; set; }
            public decimal Quantidade { get; set; }
        }
    }
}
