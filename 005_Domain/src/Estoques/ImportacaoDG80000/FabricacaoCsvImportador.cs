/*
 * Turns a CSV report of feed production runs into unsaved production objects. TratoCsvReader walks
 * the lines as a small state machine: rows starting with ">>>" open a loading or unloading
 * section, header rows fix column positions, and the rows after a header fill either totals or an
 * item list. After the whole file is read, each loading is paired with the unloading carrying the
 * same ID; duplicate IDs, orphan unloadings and loadings without ingredients are rejected.
 * FabricacaoCsvImportador reads the storage location from system parameters and passes each pair
 * to FabricacaoBuilder. The loading supplies the date and ingredients, and the unloading supplies
 * the product, quantity and lot names.
 */
using Domain.interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Domain.Estoques.ImportacaoDG80000
{
    /// <summary>
    /// Le um relatorio gerencial de ordens de producao (tratos) exportado em CSV,
    /// agrupa cada carregamento com seu descarregamento pelo ID do trato e produz
    /// fabricacoes de entrada de racao (uma por trato).
    /// </summary>
    public class FabricacaoCsvImportador
    {
        private readonly IRepositorio repositorio;
        private readonly TratoCsvReader leitor;

        /// <summary>
        /// Uses a default reader; the second constructor lets another reader be supplied, and both
        /// reject null.
        /// </summary>
        public FabricacaoCsvImportador(IRepositorio repositorio) : this(repositorio, new TratoCsvReader())
        {
        }

        public FabricacaoCsvImportador(IRepositorio repositorio, TratoCsvReader leitor)
        {
            this.repositorio = repositorio ?? throw new ArgumentNullException(nameof(repositorio));
            this.leitor = leitor ?? throw new ArgumentNullException(nameof(leitor));
        }

        /// <summary>
        /// Le as linhas do CSV e monta a lista de fabricacoes (ainda nao persistidas).
        /// </summary>
        public List<FabricacaoBO> Importa(List<string> arquivo)
        {
            List<TratoCsv> tratos = leitor.Le(arquivo);
            // The parameter is read once per import and must be positive. Parsing runs first, so a
            // malformed file is reported before a missing parameter.
            int idLocalDeArmazenagem = repositorio.ParametrosDeSistema.ValorDeParametroAsInt("RACOES_ID_LOCAL_DE_ARMAZENAGEM");
            if (idLocalDeArmazenagem <= 0)
            {
                throw new Exception("Local de armazenagem de rações não configurado nos parâmetros do sistema!");
            }

            List<FabricacaoBO> resultado = new List<FabricacaoBO>();
            foreach (TratoCsv trato in tratos)
            {
                // Any failure in monta or Build propagates, so the import returns either every
                // production or none.
                resultado.Add(monta(trato, idLocalDeArmazenagem));
            }
            return resultado;
        }

        private FabricacaoBO monta(TratoCsv trato, int idLocalDeArmazenagem)
        {
            // The date comes from the loading's start with the time dropped, while product and
            // quantity come from the unloading, so both halves of a trato are needed.
            FabricacaoBuilder builder = new FabricacaoBuilder(repositorio)
                .ComData(trato.Carregamento.DataInicio.Date)
                .ComNumeroProducao(montaNumeroProducao(trato.Descarregamento))
                .ComProduto(trato.Descarregamento.Nome)
                .ComQuantidade(trato.Descarregamento.PesoTotalExecutado)
                .ComLocalDeArmazenagem(idLocalDeArmazenagem);

            foreach (IngredienteCsv ingrediente in trato.Carregamento.Ingredientes)
            {
                // Each ingredient is added by name with its executed weight; Agrupa guarantees
                // there is at least one.
                builder.AdicionaMateriaPrima(ingrediente.Nome, ingrediente.PesoExecutado);
            }

            return builder.Build();
        }

        private string montaNumeroProducao(DescarregamentoCsv descarregamento)
        {
            // Example: unloading 57 with lots L1 and L2 gives "57-L1/L2"; with no lots the number
            // is just "57".
            List<string> lotes = descarregamento.Lotes.Select(l => l.Nome).ToList();
            if (!lotes.Any())
            {
                return descarregamento.Id.ToString();
            }
            return string.Format("{0}-{1}", descarregamento.Id, string.Join("/", lotes));
        }
    }

    /// <summary>Um trato: um carregamento de ingredientes casado com seu descarregamento pelo ID.</summary>
    public class TratoCsv
    {
        public CarregamentoCsv Carregamento { get; set; }
        public DescarregamentoCsv Descarregamento { get; set; }
    }

    public class CarregamentoCsv
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public DateTime DataInicio { get; set; }
        public decimal PesoTotalExecutado { get; set; }
        /// <summary>
        /// The getter-only list starts empty, so the reader appends to it rather than assigning a
        /// new one.
        /// </summary>
        public List<IngredienteCsv> Ingredientes { get; } = new List<IngredienteCsv>();
    }

    public class IngredienteCsv
    {
        public string Nome { get; set; }
        public decimal PesoExecutado { get; set; }
    }

    public class DescarregamentoCsv
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public DateTime DataInicio { get; set; }
        public decimal PesoTotalExecutado { get; set; }
        public List<LoteCsv> Lotes { get; } = new List<LoteCsv>();
    }

    public class LoteCsv
    {
        public string Nome { get; set; }
        public decimal PesoExecutado { get; set; }
    }

    /// <summary>
    /// Le o formato estruturado do relatorio gerencial: CSV com aspas (RFC 4180)
    /// e colunas nomeadas (itens, formulas e totais do carregamento/descarregamento).
    /// </summary>
    public class TratoCsvReader
    {
        /// <summary>
        /// Secao records which kind of block the last title row opened. Estado says whether the
        /// next data row holds totals, holds items, or is ignored.
        /// </summary>
        private enum Secao { Nenhuma, Carregamento, Descarregamento }
        private enum Estado { Nenhum, AguardandoTotais, LendoItens }
        /// <summary>
        /// Decimal values are parsed with Brazilian formatting, so "1.234,5" reads as 1234.5;
        /// integers and dates use the invariant culture instead.
        /// </summary>
        private static readonly System.Globalization.CultureInfo culturaBr = new System.Globalization.CultureInfo("pt-BR");

        public List<TratoCsv> Le(List<string> linhas)
        {
            List<CarregamentoCsv> carregamentos = new List<CarregamentoCsv>();
            List<DescarregamentoCsv> descarregamentos = new List<DescarregamentoCsv>();

            // These are the blocks currently being filled: data rows attach to the most recently
            // opened block of the active section.
            CarregamentoCsv carregamento = null;
            DescarregamentoCsv descarregamento = null;
            Secao secao = Secao.Nenhuma;
            Estado estado = Estado.Nenhum;
            // Column positions from the last header row; data rows are read against this map until
            // another header replaces it.
            Dictionary<string, int> colunas = null;

            for (int i = 0; i < linhas.Count; i++)
            {
                string linha = linhas[i];
                // A blank line ends an item list but leaves a pending totals row waiting, so blank
                // lines may separate a totals header from its values.
                if (string.IsNullOrWhiteSpace(linha))
                {
                    if (estado == Estado.LendoItens)
                    {
                        estado = Estado.Nenhum;
                    }
                    continue;
                }

                List<string> campos = Divide(linha);
                // Divide always returns at least one field, so campos[0] exists even for a line
                // without commas.
                string primeiraColuna = Normaliza(campos[0]);

                try
                {
                    if (primeiraColuna.StartsWith(">>>", StringComparison.Ordinal))
                    {
                        string titulo = primeiraColuna.ToUpperInvariant();
                        // DESCARREGAMENTO is tested first because it contains CARREGAMENTO as a
                        // substring; reversing the tests would file every unloading as a loading.
                        if (titulo.Contains("DESCARREGAMENTO"))
                        {
                            secao = Secao.Descarregamento;
                            descarregamento = new DescarregamentoCsv();
                            descarregamentos.Add(descarregamento);
                        }
                        else if (titulo.Contains("CARREGAMENTO"))
                        {
                            secao = Secao.Carregamento;
                            carregamento = new CarregamentoCsv();
                            carregamentos.Add(carregamento);
                        }
                        else
                        {
                            throw new Exception("Seção desconhecida: \"" + primeiraColuna + "\"!");
                        }
                        // Opening a section resets the state, so data rows before the section's
                        // first header are ignored.
                        estado = Estado.Nenhum;
                    }
                    else if (secao != Secao.Nenhuma && Igual(primeiraColuna, "NOME"))
                    {
                        // Cabecalho dos totais do carregamento/descarregamento.
                        colunas = IndiceDeColunas(campos);
                        // Only the single row after this header is read as totals, and the state
                        // then returns to Nenhum.
                        estado = Estado.AguardandoTotais;
                    }
                    else if (secao != Secao.Nenhuma && (Igual(primeiraColuna, "NOME INGREDIENTE") || Igual(primeiraColuna, "NOME LOTE")))
                    {
                        // Cabecalho dos itens do carregamento/descarregamento.
                        colunas = IndiceDeColunas(campos);
                        // Item rows keep being read until a blank line, another header or a new
                        // section.
                        estado = Estado.LendoItens;
                    }
                    else if (estado == Estado.AguardandoTotais)
                    {
                        if (secao == Secao.Carregamento)
                        {
                            LeTotais(carregamento, campos, colunas);
                        }
                        else
                        {
                            LeTotais(descarregamento, campos, colunas);
                        }
                        // Any further rows before the next header are ignored.
                        estado = Estado.Nenhum;
                    }
                    else if (estado == Estado.LendoItens)
                    {
                        // Items under a loading are ingredients and items under an unloading are
                        // lots, each with its executed weight.
                        if (secao == Secao.Carregamento)
                        {
                            carregamento.Ingredientes.Add(new IngredienteCsv
                            {
                                Nome = Texto(campos, colunas, "NOME INGREDIENTE"),
                                PesoExecutado = Numero(campos, colunas, "PESO EXECUTADO")
                            });
                        }
                        else
                        {
                            descarregamento.Lotes.Add(new LoteCsv
                            {
                                Nome = Texto(campos, colunas, "NOME LOTE"),
                                PesoExecutado = Numero(campos, colunas, "PESO EXECUTADO")
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any parse error is rethrown with the 1-based line number, and the original
                    // exception is kept as the inner exception.
                    throw new Exception(string.Format("Linha {0} do arquivo: {1}", i + 1, ex.Message), ex);
                }
            }

            // Pairing runs only after the whole file is read, so a loading and its unloading may
            // appear in either order and anywhere in the file.
            return Agrupa(carregamentos, descarregamentos);
        }

        private static List<TratoCsv> Agrupa(List<CarregamentoCsv> carregamentos, List<DescarregamentoCsv> descarregamentos)
        {
            if (carregamentos.Count == 0)
            {
                throw new Exception("O arquivo não contém nenhum carregamento!");
            }

            // Pairing is by ID, so repeated loading IDs are rejected. Unloading IDs are not
            // checked for repeats, and FirstOrDefault below takes the first unloading with a
            // matching ID.
            List<int> idsRepetidos = carregamentos.GroupBy(c => c.Id).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            if (idsRepetidos.Any())
            {
                throw new Exception("O arquivo contém carregamentos com ID repetido: " + string.Join(", ", idsRepetidos) + "!");
            }

            List<TratoCsv> tratos = new List<TratoCsv>();
            foreach (CarregamentoCsv carregamento in carregamentos)
            {
                DescarregamentoCsv descarregamento = descarregamentos.FirstOrDefault(d => d.Id == carregamento.Id);
                if (descarregamento == null)
                {
                    throw new Exception(string.Format("O carregamento {0} ({1}) não possui descarregamento correspondente!", carregamento.Id, carregamento.Nome));
                }
                if (!carregamento.Ingredientes.Any())
                {
                    throw new Exception(string.Format("O carregamento {0} ({1}) não possui ingredientes!", carregamento.Id, carregamento.Nome));
                }

                tratos.Add(new TratoCsv { Carregamento = carregamento, Descarregamento = descarregamento });
            }

            // This check runs only after every loading has paired, so a loop error above is
            // reported first.
            List<int> idsOrfaos = descarregamentos.Where(d => carregamentos.All(c => c.Id != d.Id)).Select(d => d.Id).ToList();
            if (idsOrfaos.Any())
            {
                throw new Exception("Descarregamentos sem carregamento correspondente: " + string.Join(", ", idsOrfaos) + "!");
            }

            return tratos;
        }

        /// <summary>
        /// Totals are looked up by column name, so header order does not matter, but all four
        /// columns must be present. The unloading overload below follows the same rule.
        /// </summary>
        private static void LeTotais(CarregamentoCsv carregamento, IList<string> campos, Dictionary<string, int> colunas)
        {
            carregamento.Nome = Texto(campos, colunas, "NOME");
            carregamento.Id = Inteiro(campos, colunas, "ID");
            carregamento.DataInicio = DataEHora(campos, colunas, "DATA INÍCIO");
            carregamento.PesoTotalExecutado = Numero(campos, colunas, "PESO TOTAL EXECUTADO");
        }

        private static void LeTotais(DescarregamentoCsv descarregamento, IList<string> campos, Dictionary<string, int> colunas)
        {
            descarregamento.Nome = Texto(campos, colunas, "NOME");
            descarregamento.Id = Inteiro(campos, colunas, "ID");
            descarregamento.DataInicio = DataEHora(campos, colunas, "DATA INÍCIO");
            descarregamento.PesoTotalExecutado = Numero(campos, colunas, "PESO TOTAL EXECUTADO");
        }

        /// <summary>
        /// Splits on commas outside quotes. A quote toggles quoted mode, and a doubled quote inside
        /// quotes yields one quote. Example: a,"b,""c""",d gives a, then b,"c", then d. A quote in
        /// the middle of an unquoted field also starts quoting, and an unclosed quote runs to the
        /// end of the line.
        /// </summary>
        private static List<string> Divide(string linha)
        {
            List<string> campos = new List<string>();
            StringBuilder campo = new StringBuilder();
            bool entreAspas = false;

            for (int i = 0; i < linha.Length; i++)
            {
                char c = linha[i];
                if (entreAspas)
                {
                    if (c == '"')
                    {
                        if (i + 1 < linha.Length && linha[i + 1] == '"')
                        {
                            campo.Append('"');
                            i++;
                        }
                        else
                        {
                            entreAspas = false;
                        }
                    }
                    else
                    {
                        campo.Append(c);
                    }
                }
                else if (c == '"')
                {
                    entreAspas = true;
                }
                else if (c == ',')
                {
                    campos.Add(campo.ToString());
                    campo.Clear();
                }
                else
                {
                    campo.Append(c);
                }
            }
            // The last field is added after the loop, so a trailing comma yields a final empty
            // field.
            campos.Add(campo.ToString());
            return campos;
        }

        private static Dictionary<string, int> IndiceDeColunas(IList<string> campos)
        {
            // Keys compare case-insensitively; blank header cells are skipped, and for repeated
            // names the first position wins.
            Dictionary<string, int> indices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < campos.Count; i++)
            {
                string coluna = Normaliza(campos[i]);
                if (coluna.Length > 0 && !indices.ContainsKey(coluna))
                {
                    indices[coluna] = i;
                }
            }
            return indices;
        }

        private static string Texto(IList<string> campos, Dictionary<string, int> colunas, string coluna)
        {
            int indice;
            // The requested name is normalized the same way as the header cells, so composed and
            // decomposed accents, as in "DATA INÍCIO", still match.
            if (!colunas.TryGetValue(Normaliza(coluna), out indice))
            {
                throw new Exception("Coluna \"" + coluna + "\" não encontrada no cabeçalho!");
            }
            // A row shorter than the header fails for the requested column instead of reading out
            // of range.
            if (indice >= campos.Count)
            {
                throw new Exception("Valor da coluna \"" + coluna + "\" não informado!");
            }
            return campos[indice].Trim();
        }

        private static decimal Numero(IList<string> campos, Dictionary<string, int> colunas, string coluna)
        {
            string texto = Texto(campos, colunas, coluna);
            decimal valor;
            // NumberStyles.Number accepts sign, thousands separators and a decimal separator, but
            // no currency symbol or exponent.
            if (!decimal.TryParse(texto, System.Globalization.NumberStyles.Number, culturaBr, out valor))
            {
                throw new Exception("Valor numérico inválido na coluna \"" + coluna + "\": \"" + texto + "\"!");
            }
            return valor;
        }

        private static int Inteiro(IList<string> campos, Dictionary<string, int> colunas, string coluna)
        {
            string texto = Texto(campos, colunas, coluna);
            int valor;
            if (!int.TryParse(texto, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out valor))
            {
                throw new Exception("Valor inteiro inválido na coluna \"" + coluna + "\": \"" + texto + "\"!");
            }
            return valor;
        }

        private static DateTime DataEHora(IList<string> campos, Dictionary<string, int> colunas, string coluna)
        {
            string texto = Texto(campos, colunas, coluna);
            DateTime valor;
            // Requires exactly two-digit day, month and year followed by 24-hour hours, minutes
            // and seconds; any other layout fails.
            if (!DateTime.TryParseExact(texto, "dd/MM/yy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out valor))
            {
                throw new Exception("Data e hora inválidas na coluna \"" + coluna + "\": \"" + texto + "\"!");
            }
            return valor;
        }

        private static string Normaliza(string texto)
        {
            // Null becomes empty; trimming and Unicode composition make header text and lookup
            // names comparable.
            return (texto ?? string.Empty).Trim().Normalize(NormalizationForm.FormC);
        }

        private static bool Igual(string a, string b)
        {
            // Ordinal, case-insensitive comparison, used to recognize header rows by their first
            // cell.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
