using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Domain.Estoques.ImportacaoDG8000IC
{
    /// <summary>
    /// Encontra o item de estoque correspondente ao Ingredient do relatório do DG8000-IC.
    /// Busca o nome igual primeiro e, se não achar, a mesma comparação removendo o
    /// prefixo numérico do início do nome cadastrado.
    /// </summary>
    public static class NomeDeIngrediente
    {
        /// <summary>
        /// Matches leading digits or dots, whitespace, and an optional dash, e.g. "1.02 - MILHO"
        /// becomes "MILHO".
        /// </summary>
        private static readonly Regex prefixoNumerico = new Regex(@"^\d[\d.]*\s+(-\s+)?", RegexOptions.Compiled);

        public static string RemovePrefixoNumerico(string nome)
        {
            string normalizado = normaliza(nome);
            string semPrefixo = prefixoNumerico.Replace(normalizado, string.Empty);
            // If the whole name is the prefix, the name is returned unchanged instead of an empty
            // string.
            return semPrefixo.Length > 0 ? semPrefixo : normalizado;
        }

        /// <summary>
        /// Havendo mais de uma correspondência, escolhe o único item ativo entre elas;
        /// caso contrário, lança erro listando os itens encontrados.
        /// </summary>
        public static T Localiza<T>(IEnumerable<T> itens, string nomeDoIngrediente, Func<T, string> nome, Func<T, bool> ativo)
            where T : class
        {
            List<T> cadastrados = itens.ToList();
            string alvo = normaliza(nomeDoIngrediente);
            List<T> correspondencias = cadastrados.Where(i => igual(nome(i), alvo)).ToList();
            if (!correspondencias.Any())
            {
                // Prefix-stripped matching is tried only when no exact name matches.
                correspondencias = cadastrados.Where(i => igual(RemovePrefixoNumerico(nome(i)), alvo)).ToList();
            }
            if (correspondencias.Count <= 1)
            {
                return correspondencias.FirstOrDefault();
            }

            List<T> ativos = correspondencias.Where(ativo).ToList();
            if (ativos.Count == 1)
            {
                return ativos[0];
            }

            // When no match is active, all matches are listed; when several are active, only those
            // are listed.
            string nomes = string.Join(", ", (ativos.Any() ? ativos : correspondencias).Select(nome));
            throw new Exception("O ingrediente " + alvo + " corresponde a mais de um item de estoque: " + nomes + "!");
        }

        private static string normaliza(string texto)
        {
            return (texto ?? string.Empty).Trim().Normalize(System.Text.NormalizationForm.FormC);
        }

        private static bool igual(string a, string b)
        {
            return string.Equals(normaliza(a), normaliza(b), StringComparison.OrdinalIgnoreCase);
        }
    }
}
