/*
 * Runs the certificate-vault setup form, either directly or by starting the executable again with
 * Argumento. Executa turns on WinForms visual styles, stops with a warning when the current
 * Windows identity is not in the Administrators role, and otherwise runs ConfiguracaoDoCofreForm
 * as the message loop, logging and showing any exception. AbreSeNaoConfigurado reads the XML
 * settings file beside the executable and starts the child process only when any of three settings
 * is blank. Log calls go through a wrapper that swallows its own failures, so logging cannot throw
 * from inside the catch blocks.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace VeldeVik.cofre
{
	/// <summary>
	/// Ponto de entrada do assistente de configuração do cofre de certificados.
	/// É disparado pelo argumento "/configurar-cofre" no próprio executável.
	/// </summary>
	public static class AssistenteDoCofre
	{
		/// <summary>Argumento de linha de comando que abre o assistente.</summary>
		public const string Argumento = "/configurar-cofre";

		/// <summary>Abre o assistente.</summary>
		public static void Executa()
		{
			Application.EnableVisualStyles();
			// Both calls must come before the first window is created; WinForms throws from
			// SetCompatibleTextRenderingDefault once a window exists.
			Application.SetCompatibleTextRenderingDefault(false);

			// Under UAC a non-elevated process of an administrator account is not in this role, so
			// it also gets the warning.
			if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
			{
				MessageBox.Show("Execute a configuração do cofre de certificados como administrador " +
					"(botão direito > Executar como administrador).", "SelleZa", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			try
			{
				// Blocks until the form closes.
				Application.Run(new ConfiguracaoDoCofreForm());
			}
			catch (Exception e)
			{
				LoggerWriterSeguro("Falha no assistente do cofre: " + e);
				// The log gets the full exception text, while the dialog shows only the innermost
				// exception's message.
				MessageBox.Show("Falha ao abrir a configuração do cofre: " + e.GetBaseException().Message,
					"SelleZa", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Abre o assistente se a configuração ainda não foi feita para esta instância.
		/// </summary>
		public static void AbreSeNaoConfigurado(string caminhoDoExecutavel)
		{
			try
			{
				// A null, empty or missing path returns without opening anything.
				if (string.IsNullOrEmpty(caminhoDoExecutavel) || !System.IO.File.Exists(caminhoDoExecutavel))
					return;

				var pasta = System.IO.Path.GetDirectoryName(caminhoDoExecutavel);
				if (isConfigurado(System.IO.Path.Combine(pasta, "SelleZa.xml"))) return;

				// The child process inherits this process's token without elevation, so the
				// administrator check in Executa applies to it. Start does not wait for the child.
				Process.Start(new ProcessStartInfo(caminhoDoExecutavel, Argumento) { UseShellExecute = false, WorkingDirectory = pasta });
			}
			catch (Exception e)
			{
				// Failures here, including malformed XML from isConfigurado, are logged and never
				// reach the caller.
				LoggerWriterSeguro("Não foi possível abrir o assistente do cofre na instalação: " + e.Message);
			}
		}

		private static bool isConfigurado(string arquivo)
		{
			// A missing settings file counts as not configured.
			if (!System.IO.File.Exists(arquivo)) return false;

			var doc = new System.Xml.XmlDocument();
			doc.Load(arquivo);
			string valor(string elemento)
			{
				var nos = doc.GetElementsByTagName(elemento);
				// Only the first element with that tag is read; a missing element gives null, and
				// a missing value attribute gives an empty string, which the blank check also
				// treats as unset.
				return nos.Count == 0 ? null : (nos[0] as System.Xml.XmlElement)?.GetAttribute("value");
			}

			// All three values must be non-blank; a single blank one reopens the wizard.
			return !string.IsNullOrWhiteSpace(valor("CofreCertificadosKek"))
				&& !string.IsNullOrWhiteSpace(valor("CofreCertificadosTransporte"))
				&& !string.IsNullOrWhiteSpace(valor("HospedagemDoServidor"));
		}

		private static void LoggerWriterSeguro(string mensagem)
		{
			try { DataAccess.Context.LoggerWriter.Write(mensagem); } catch { /* best-effort */ }
		}
	}
}
