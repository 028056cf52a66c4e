/*
 * Turns a report that is already split into rows of cells into a list of ingredient names with
 * their loaded amounts. It finds the first row holding an "Ingredient" cell and takes the
 * positions of "Ingredient" and "Loaded, kg" from that row. It then reads each later row by those
 * positions. Blank names and water entries are skipped, zero amounts are dropped and repeated
 * names are summed into one entry. Name matching goes through normaliza and igual, which trim,
 * apply Unicode composition and ignore case. Errors in reading a row's amount are rethrown with
 * the 1-based row number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Domain.Estoques.ImportacaoDG8000IC
{
    /// <summary>
    /// Interpreta o relatório "Ingredient consumption" do DG8000-IC.
    /// Obtém (Nome, QuantidadeCarregada); a quantidade a débitar em estoque não é calculada aqui.
    /// </summary>
    public class ConsumoDeIngredientesReader
    {
        /// <summary>
        /// Matched with igual, so case and surrounding spaces in the header cells do not matter.
        /// </summary>
        private const string colunaIngrediente = "Ingredient";
        private const string colunaCarregado = "Loaded, kg";

        /// <summary>
        /// Compared with igual, so " agua" and "Water" are skipped as well.
        /// </summary>
        private static readonly string[] ingredientesIgnorados = {"ÁGUA", "AGUA", "WATER"};

        public List<ConsumoDeIngrediente> Le(List<List<string>> linhas)
        {
            // A null list and an empty list both fail here.
            if (linhas == null || linhas.Count == 0)
            {
                throw new Exception("O arquivo está vazio!");
            }

            // Rows above the header, such as titles or blank lines, are passed over and null rows
            // are tolerated; only the first matching row is used.
            int indiceCabecalho = linhas.FindIndex(l => l != null && l.Any(c => igual(c, colunaIngrediente)));
            if (indiceCabecalho < 0)
            {
                throw new Exception(
                    "Cabeçalho não encontrado: o arquivo não possui a coluna \"Ingredient\". "
                    + "Verifique se é o relatório \"Ingredient consumption\" do DG8000-IC.");
            }

            List<string> cabecalho = linhas[indiceCabecalho];
            int indiceIngrediente = indiceDaColuna(cabecalho, colunaIngrediente);
            // Both columns must be in the header row; a missing "Loaded, kg" throws here even
            // though "Ingredient" was found.
            int indiceCarregado = indiceDaColuna(cabecalho, colunaCarregado);

            var consumo = new List<ConsumoDeIngrediente>();
            // i is 0-based, which is why the error message adds 1.
            for (int i = indiceCabecalho + 1; i < linhas.Count; i++)
            {
                // A null row becomes empty, so campo returns blank cells and the row is skipped as
                // nameless.
                List<string> linha = linhas[i] ?? new List<string>();
                string nome = normaliza(campo(linha, indiceIngrediente));
                // This runs before the amount is parsed, so a water row with an unreadable amount
                // raises no error.
                if (nome.Length == 0 || ingredientesIgnorados.Any(n => igual(n, nome)))
                {
                    continue;
                }

                try
                {
                    decimal carregado = numero(campo(linha, indiceCarregado));
                    if (carregado < 0)
                    {
                        throw new Exception("Quantidade carregada negativa para o ingrediente " + nome + "!");
                    }
                    // A zero row neither creates nor changes an entry, so an ingredient that has
                    // only zero rows is absent from the result.
                    if (carregado == 0)
                    {
                        continue;
                    }
                    // o mesmo ingrediente pode repetir em mais de uma batelada: as quantidades são somadas
                    ConsumoDeIngrediente existente = consumo.FirstOrDefault(c => igual(c.Nome, nome));
                    // The search is linear and keeps first-seen order and spelling. For example,
                    // "Milho" 10 followed by "MILHO " 2.5 gives one entry "Milho" 12.5.
                    if (existente == null)
                    {
                        consumo.Add(new ConsumoDeIngrediente {Nome = nome, QuantidadeCarregada = carregado});
                    }
                    else
                    {
                        existente.QuantidadeCarregada = existente.QuantidadeCarregada + carregado;
                    }
                }
                catch (Exception erro)
                {
                    // The original exception is kept as the inner one. A failure at index 5 reads
                    // "Linha 6 do arquivo: ...".
                    throw new Exception($"Linha {i + 1} do arquivo: {erro.Message}", erro);
                }
            }

            // Reached when every data row was blank, water or zero.
            if (!consumo.Any())
            {
                throw new Exception("O arquivo não contém nenhum ingrediente carregado!");
            }
            return consumo;
        }

        private static int indiceDaColuna(List<string> cabecalho, string coluna)
        {
            int indice = cabecalho.FindIndex(c => igual(c, coluna));
            if (indice < 0)
            {
                throw new Exception("Coluna \"" + coluna + "\" não encontrada no cabeçalho!");
            }
            return indice;
        }

        private static string campo(List<string> linha, int indice)
        {
            // A missing trailing cell and a null cell both read as an empty string, so short rows
            // give no index error.
            return indice < linha.Count ? (linha[indice] ?? string.Empty) : string.Empty;
        }

        private static decimal numero(string texto)
        {
            // ponto decimal, sem separador de milhar
            texto = normaliza(texto);
            decimal valor;
            // Invariant Float style means "12.5" and "1e3" parse, while "12,5", "1,250.5" and an
            // empty cell fail.
            if (!decimal.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out valor))
            {
                throw new Exception("Valor inválido na coluna \"Loaded, kg\": \"" + texto + "\"!");
            }
            // Rounded to four places before summing, so 1.23456 becomes 1.2346.
            return Math.Round(valor, 4);
        }

        private static string normaliza(string texto)
        {
            // Null becomes empty, and FormC makes a precomposed accent and a decomposed one
            // compare equal.
            return (texto ?? string.Empty).Trim().Normalize(NormalizationForm.FormC);
        }

        private static bool igual(string a, string b)
        {
            return string.Equals(normaliza(a), normaliza(b), StringComparison.OrdinalIgnoreCase);
        }
    }
}
