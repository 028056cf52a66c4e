/*
 * Configures the certificate vault of a SelleZa instance from a small Windows form. The
 * constructor loads the parameters XML, or starts an empty SelleZa root when the file is missing,
 * and reads the two thumbprints and the hosting value from it. The create buttons call
 * ConfiguracaoDoCofre and only update the in-memory thumbprints. Salvar writes all three values
 * back into the same XmlDocument and saves the file. Every button goes through executa, which
 * reports failures and refreshes the status labels afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DataAccess.Context;
using Infra.Security;

namespace VeldeVik.cofre
{
	/// <summary>
	/// Tela do assistente do cofre de certificados: mostra a situação da chave de transporte e da
	/// chave mestra (KEK) configuradas no SelleZa.xml, cria as que faltam pelo
	/// <see cref="ConfiguracaoDoCofre"/> e grava no SelleZa.xml os thumbprints e a hospedagem do
	/// servidor, os três valores com que o assistente considera a instância configurada.
	/// </summary>
	public class ConfiguracaoDoCofreForm : Form
	{
		/// <summary>
		/// Always resolved next to the executable, whatever the current directory is.
		/// </summary>
		private readonly string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ContextParametersService.NomeDoArquivo);
		private readonly ConfiguracaoDoCofre configuracao = new ConfiguracaoDoCofre();
		/// <summary>
		/// Loaded once and kept whole, so a save rewrites the file with every other parameter
		/// intact.
		/// </summary>
		private readonly XmlDocument parametros = new XmlDocument();

		/// <summary>
		/// In memory only until Salvar; a key created and never saved leaves the file unchanged.
		/// </summary>
		private string thumbprintTransporte;
		private string thumbprintKek;

		private readonly Label situacaoTransporte = new Label { AutoSize = true };
		private readonly Label situacaoKek = new Label { AutoSize = true };
		private readonly TextBox arquivoDoBackup = new TextBox { Width = 300 };
		private readonly TextBox senhaDoBackup = new TextBox { Width = 300, UseSystemPasswordChar = true };
		private readonly ComboBox hospedagem = new ComboBox { Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };

		public ConfiguracaoDoCofreForm()
		{
			Text = "SelleZa - Configuração do cofre de certificados";
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			StartPosition = FormStartPosition.CenterScreen;

			// Without the file the wizard starts a new one, which the Salvar button writes.
			if (File.Exists(arquivo))
				parametros.Load(arquivo);
			else
				parametros.AppendChild(parametros.CreateElement("SelleZa"));
			// Null when the element is absent; an element without a value attribute yields an
			// empty string.
			thumbprintTransporte = valor("CofreCertificadosTransporte");
			thumbprintKek = valor("CofreCertificadosKek");

			hospedagem.Items.AddRange(new object[] { Constants.Constants.HospedagemDoServidor.SelleZa, Constants.Constants.HospedagemDoServidor.Cliente });
			// Only a stored value equal to one of the two items gets selected; anything else
			// leaves nothing selected, and Salvar then refuses until one is chosen.
			hospedagem.SelectedItem = valor("HospedagemDoServidor");

			var criaTransporte = new Button { Text = "Criar chave de transporte", AutoSize = true };
			// If the call throws, the assignment never runs and the previous thumbprint stays.
			criaTransporte.Click += (s, e) => executa(() => thumbprintTransporte = configuracao.CriaChaveDeTransporte());
			var criaKek = new Button { Text = "Criar chave mestra", AutoSize = true };
			// The backup path and password are read from the text boxes at the moment of the
			// click.
			criaKek.Click += (s, e) => executa(() => thumbprintKek = configuracao.CriaKek(arquivoDoBackup.Text, senhaDoBackup.Text));
			var salva = new Button { Text = "Salvar", AutoSize = true };
			salva.Click += (s, e) => executa(salvaParametros);

			// Two columns fill row by row, so controls go in pairs; an empty Label pads the left
			// cell so each button sits under its field.
			var tabela = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
			tabela.Controls.Add(new Label { Text = "Arquivo de parâmetros:", AutoSize = true });
			tabela.Controls.Add(new Label { Text = arquivo, AutoSize = true });
			tabela.Controls.Add(new Label { Text = "Chave de transporte:", AutoSize = true });
			tabela.Controls.Add(situacaoTransporte);
			tabela.Controls.Add(new Label());
			tabela.Controls.Add(criaTransporte);
			tabela.Controls.Add(new Label { Text = "Chave mestra (KEK):", AutoSize = true });
			tabela.Controls.Add(situacaoKek);
			tabela.Controls.Add(new Label { Text = "Backup da chave mestra (PFX):", AutoSize = true });
			tabela.Controls.Add(arquivoDoBackup);
			tabela.Controls.Add(new Label { Text = "Senha do backup:", AutoSize = true });
			tabela.Controls.Add(senhaDoBackup);
			tabela.Controls.Add(new Label());
			tabela.Controls.Add(criaKek);
			tabela.Controls.Add(new Label { Text = "Hospedagem do servidor:", AutoSize = true });
			tabela.Controls.Add(hospedagem);
			tabela.Controls.Add(new Label());
			tabela.Controls.Add(salva);
			Controls.Add(tabela);

			mostraSituacao();
		}

		/// <summary>
		/// The transport key must be non-exportable; the KEK was reinstalled from its backup, which
		/// CriaKek checks the same way.
		/// </summary>
		private void mostraSituacao()
		{
			situacaoTransporte.Text = descreve(thumbprintTransporte);
			situacaoKek.Text = descreve(thumbprintKek);
		}

		private string descreve(string thumbprint)
		{
			// Without a thumbprint only the status text is shown; otherwise the thumbprint follows
			// in parentheses.
			var situacao = ConfiguracaoDoCofre.DescreveSituacao(configuracao.VerificaChave(thumbprint, true));
			return string.IsNullOrWhiteSpace(thumbprint) ? situacao : situacao + " (" + thumbprint + ")";
		}

		private void executa(Action acao)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				acao();
			}
			catch (Exception e)
			{
				// The full exception goes to the log; the user sees only the innermost message.
				LoggerWriter.Write("Falha no assistente do cofre: " + e);
				MessageBox.Show(e.GetBaseException().Message, "SelleZa", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = Cursors.Default;
				// Runs on success and failure alike, so the labels always reflect the current
				// thumbprint fields.
				mostraSituacao();
			}
		}

		/// <summary>
		/// Writes the three values into SelleZa.xml, keeping its other parameters.
		/// </summary>
		private void salvaParametros()
		{
			if (hospedagem.SelectedItem == null)
				throw new Exception("Informe a hospedagem do servidor.");
			defineValor("CofreCertificadosTransporte", thumbprintTransporte);
			defineValor("CofreCertificadosKek", thumbprintKek);
			defineValor("HospedagemDoServidor", (string)hospedagem.SelectedItem);
			parametros.Save(arquivo);
			MessageBox.Show("Configuração do cofre gravada em " + arquivo + ".", "SelleZa", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private string valor(string elemento)
		{
			var nos = parametros.GetElementsByTagName(elemento);
			// Takes the first element of that name anywhere in the document, not only under the
			// root.
			return nos.Count == 0 ? null : (nos[0] as XmlElement)?.GetAttribute("value");
		}

		private void defineValor(string elemento, string valor)
		{
			var nos = parametros.GetElementsByTagName(elemento);
			// A missing element is created directly under the root; a null value is written as an
			// empty attribute.
			var no = nos.Count == 0 ? (XmlElement)parametros.DocumentElement.AppendChild(parametros.CreateElement(elemento)) : (XmlElement)nos[0];
			no.SetAttribute("value", valor ?? "");
		}
	}
}
