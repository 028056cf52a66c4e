/*
 * Pins down the text, date and number conversion helpers and the document-number formatter with
 * plain assertions, needing no database or shared state. Each fact groups related helpers with
 * their edge cases: null, empty, malformed and out-of-range input.
 */
using System;
using Infra.Service;
using Infra.TypeExtension;
using Xunit;

namespace Tests.LowerLayers
{
    public class ConversoesTests
    {
        [Fact]
        public void ToIntDeTextoObjetoEDecimal()
        {
            // Surrounding spaces are tolerated, and null and empty become 0, but a mixed string
            // such as "12a" throws FormatException, so ToInt does not filter bad input.
            Assert.Equal(42, " 42 ".ToInt());
            Assert.Equal(0, ((string)null).ToInt());
            Assert.Equal(0, "".ToInt());
            Assert.Throws<FormatException>(() => "12a".ToInt());
            Assert.Null("".ToNulableInt());
            Assert.Equal(7, "7".ToNulableInt());
            Assert.Equal(15, ((object)"15").ToInt());
            // DBNull maps to 0 like null, so a value read from a data row converts without a prior
            // check.
            Assert.Equal(0, ((object)DBNull.Value).ToInt());
            Assert.Equal(12345, ((decimal?)12345M).ToInt());
            Assert.Equal(0, ((decimal?)null).ToInt());
        }

        [Fact]
        public void ToDateTimeDaNuloParaTextoQueNaoEData()
        {
            Assert.Equal(new DateTime(2026, 8, 1), "01/08/2026".ToDateTime());
            Assert.Equal(new DateTime(2026, 8, 1, 13, 5, 0), "2026-08-01T13:05:00".ToDateTime());
            // An impossible day such as 31 February, free text and null all give null instead of
            // throwing.
            Assert.Null("31/02/2026".ToDateTime());
            Assert.Null("amanhã".ToDateTime());
            Assert.Null(((string)null).ToDateTime());
            Assert.Equal(new DateTime(2026, 8, 1), "20260801".ToDateTime("yyyyMMdd"));
            // With an explicit format the parse is exact, so a dashed string does not match the
            // compact pattern.
            Assert.Null("2026-08-01".ToDateTime("yyyyMMdd"));
        }

        [Fact]
        public void RecortesEMascarasDeTexto()
        {
            Assert.Equal("2026", "202608".Left(4));
            Assert.Equal("08", "202608".Right(2));
            Assert.Equal("ab", "ab".Truncate(150));
            Assert.Equal("abc", "abc.png".RemoveRight(4));
            Assert.True("202608".IsNumeric());
            Assert.False("2026-8".IsNumeric());
            Assert.Equal("86010000", "86.010-000".RemoveNonNumericChars());
            Assert.Equal(1234.56M, "1,234.56".ToDecimal("."));
            Assert.Equal("1;2;3", new[] { 1, 2, 3 }.ToSeparatedString(";"));
            // The difference is not truncated to whole 24-hour spans: a gap of 7 days and 1 hour
            // gives 8.
            Assert.Equal(8, new DateTime(2026, 7, 24, 23, 0, 0).DiferencaEmDias(new DateTime(2026, 8, 1)));
        }

        [Fact]
        public void FormatadorDeCnpjCpfEscolheAMascaraPeloTamanho()
        {
            var formatador = new FormatadorDeCnpjCpf();

            Assert.Equal("12.345.678/0001-90", formatador.Formata("12345678000190"));
            Assert.Equal("123.456.789-01", formatador.Formata("12345678901"));
            // The mask is chosen by length: 14 digits get the CNPJ pattern and 11 the CPF one, any
            // other length comes back unchanged, and null gives an empty string.
            Assert.Equal("1234", formatador.Formata("1234"));
            Assert.Equal(string.Empty, formatador.Formata(null));
            Assert.Equal("12345678000190", formatador.RemoveFormatacao("12.345.678/0001-90"));
            Assert.Equal("12345678901", "123.456.789-01".DesformataCnpjCpf());
        }
    }
}
