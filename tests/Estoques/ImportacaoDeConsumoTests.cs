/*
 * Unit tests for the ingredient consumption reader and for the ingredient name lookup. The reader
 * turns rows of cells from an imported sheet into the loaded quantity per ingredient. The lookup
 * matches a name to a stock item. No database is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Estoques.ImportacaoDG8000IC;
using Xunit;

namespace Tests.Estoques
{
    /// <summary>
    /// Rules of the DG8000-IC "Ingredient consumption" import: the ingredients loaded into a batch.
    /// </summary>
    public class ImportacaoDeConsumoTests
    {
        private static List<string> linha(params string[] campos) => campos.ToList();

        [Fact]
        public void ConsumoSomaRepetidosIgnoraAguaEZeros()
        {
            // Row 1 is a title and row 2 the header. The two MILHO rows differ only in spaces and
            // case, so they merge into one with 99.5 + 0.5 = 100 loaded. The water row and SOJA's
            // zero load are dropped.
            var consumo = new ConsumoDeIngredientesReader().Le(new List<List<string>>
            {
                linha("Ingredient consumption"),
                linha("Ingredient", "Planned, kg", "Loaded, kg"),
                linha(" 01 - MILHO ", "100", "99.5"),
                linha("Água", "10", "10"),
                linha("SOJA", "50", "0"),
                linha("01 - milho", "1", "0.5")
            });
            var milho = Assert.Single(consumo);
            Assert.Equal("01 - MILHO", milho.Nome);
            Assert.Equal(100m, milho.QuantidadeCarregada);
        }

        [Fact]
        public void ConsumoRecusaArquivoSemCabecalhoOuComQuantidadeNegativa()
        {
            var leitor = new ConsumoDeIngredientesReader();
            Assert.Contains("Ingredient", Assert.Throws<Exception>(() => leitor.Le(new List<List<string>> { linha("x", "y") })).Message);
            // The negative quantity sits on the list's second row, which the message names as
            // Linha 2.
            var erro = Assert.Throws<Exception>(() => leitor.Le(new List<List<string>> { linha("Ingredient", "Loaded, kg"), linha("MILHO", "-1") }));
            Assert.StartsWith("Linha 2", erro.Message);
        }

        [Fact]
        public void IngredienteLocalizadoPeloNomeSemPrefixoEDesempatadoPelosAtivos()
        {
            var itens = new[] { new { Nome = "1.02 - MILHO", Ativo = true }, new { Nome = "MILHO MOIDO", Ativo = true }, new { Nome = "2 MILHO", Ativo = false } };
            // Leading codes are ignored, so '1.02 - MILHO' and '2 MILHO' both match and only the
            // first is active; 'MILHO MOIDO' does not match, and two active matches for SOJA
            // throw.
            Assert.Equal("1.02 - MILHO", NomeDeIngrediente.Localiza(itens, "milho", i => i.Nome, i => i.Ativo).Nome);
            var ambiguos = new[] { new { Nome = "1 SOJA", Ativo = true }, new { Nome = "2 SOJA", Ativo = true } };
            Assert.Throws<Exception>(() => NomeDeIngrediente.Localiza(ambiguos, "SOJA", i => i.Nome, i => i.Ativo));
        }
    }
}
