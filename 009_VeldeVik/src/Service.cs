/*
 * Hosts the application's WCF services inside a Windows service and starts its background
 * schedules. Given the /configurar-cofre switch, Main runs the AssistenteDoCofre flow; otherwise
 * it hands a new Service to the service control manager. The constructor builds one ServiceHost
 * per implementation type into the shared hosts list. OnStart checks the database schema, opens
 * those hosts, restores sessions and starts the stock, agenda, maintenance, synchronization,
 * notification and event services. OnStop saves sessions and aborts every host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using DataAccess.Context;
using VeldeVik.scheduled;
using VeldeVik.services;
using BusinessObjects.service;
using DataAccess;

namespace VeldeVik {
	internal class Service : ServiceBase {
		[STAThread]
		public static void Main(string[] args) {
            // Logging is set up before anything else, with the log file next to the executable, so
            // both the configuration path and the service path can write to it.
            LoggerWriter.Init(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "selleZa.log"));

		    // The switch is matched case-insensitively anywhere in the arguments. When it is
		    // present, the service is never run in this process.
		    var configure = args.Any(a => string.Equals(a, "/configurar-cofre", StringComparison.OrdinalIgnoreCase));
		    if (configure) {
		        cofre.AssistenteDoCofre.Executa();
		        return;
		    }
		    Run(new Service());
		}

		/// <summary>
		/// This list is filled in the constructor and then used by both openHosts and abortHosts,
		/// so the set of hosts stays fixed for the life of the service.
		/// </summary>
		private readonly List<ServiceHost> hosts = new List<ServiceHost>();

		public Service() {
			InitializeComponent();
			initHosts();
		}		

		protected override void OnStart(string[] args) {
			try {
				// A failed schema check stops the service before any host is opened or any
				// scheduler is started.
				if (!checkSchema()) {
					Stop();
					return;
				}
				// openHosts logs its own failures instead of throwing, so the rest of OnStart runs
				// even when some hosts did not open.
				openHosts();
				
				// The sessions read here are the ones OnStop writes back with SaveSessions.
				SessionController.ReadSessions();
				LoggerWriter.Write("Serviço iniciado.");

                var saldoDeEstoqueService = new SaldoDeEstoqueService();
                saldoDeEstoqueService.Inicializa();

                AgendaManager.Inicializa();

                // Offset to the next 02:00 and a 24-hour period: the maintenance tasks run daily at
                // 02:00.
                var proximaExecucaoDiaria = DateTime.Now < DateTime.Today.AddHours(2) ? DateTime.Today.AddHours(2) : DateTime.Today.AddDays(1).AddHours(2);
                // At 01:30, for example, the next run is today at 02:00 and the offset is 30
                // minutes. At 14:00 the next run is tomorrow at 02:00 and the offset is 12 hours.
                var execucoesDiariasInicioOffset = proximaExecucaoDiaria - DateTime.Now; // Duas horas da manhã
                var execucoesDiariasPeridicidade = new TimeSpan(24, 0, 0); // 1 dia

                AgendaDeManutencoesService.Inicializa(execucoesDiariasInicioOffset, execucoesDiariasPeridicidade);


                // The first synchronization waits 10 minutes and the next waits 15, so their first
                // runs are five minutes apart; both then repeat hourly.
                var tempoDelaySincronizacaoNunTec = new TimeSpan(0, 10, 0); // 10 minutos
                var periodicidadeSincronizacaoNunTec = new TimeSpan(1, 0, 0); // 1 hora
                SincronizacaoNuntecService.Schedule(tempoDelaySincronizacaoNunTec, periodicidadeSincronizacaoNunTec);
				
				var tempoDelaySincronizacaoBRANELORSmart = new TimeSpan(0, 15, 0); // 15 minutos
				var periodicidadeSincronizacaoBRANELORSmart = new TimeSpan(1, 0, 0); // 1 hora
				SincronizacaoBRANELORSmartService.Schedule(tempoDelaySincronizacaoBRANELORSmart, periodicidadeSincronizacaoBRANELORSmart);

                NotificacoesDeObrigacoesService.Inicializa();
                
                EventosService.Inicializa();

            } catch (CommunicationException e) {
				LoggerWriter.Write("Falha ao iniciar o serviço." + e.Message);
				// On a communication failure during start-up, every host in the list is aborted,
				// including those that had already opened.
				abortHosts();
			}
		}

		protected override void OnStop() {
			SessionController.SaveSessions();
			LoggerWriter.Write("Serviço encerrado.");
			// Abort closes each host at once rather than waiting for calls in progress to finish.
			abortHosts();
		}

		private void initHosts() {
            // Each ServiceHost is built from the implementation type alone, so its endpoints and
            // bindings come from the application configuration entry for that service. The hosts
            // are only created here and are opened later in OnStart.
            hosts.Add(new ServiceHost(typeof(AdministracaoService)));
            hosts.Add(new ServiceHost(typeof(AutenticacaoService)));
            hosts.Add(new ServiceHost(typeof(ComprasService)));
            hosts.Add(new ServiceHost(typeof(EstoquesService)));
            hosts.Add(new ServiceHost(typeof(FinanceiroService)));
            hosts.Add(new ServiceHost(typeof(ContabilidadeGerencialService)));
            hosts.Add(new ServiceHost(typeof(ContabilidadeGerencialService2)));
            hosts.Add(new ServiceHost(typeof(FinanceiroService2)));
            hosts.Add(new ServiceHost(typeof(PlanejamentoAgricolaService)));
            hosts.Add(new ServiceHost(typeof(PlanejamentoAgricolaService2)));
            hosts.Add(new ServiceHost(typeof(FerramentasService)));
            hosts.Add(new ServiceHost(typeof(ControleAgricolaService)));
            hosts.Add(new ServiceHost(typeof(GraosService)));
            hosts.Add(new ServiceHost(typeof(ImobilizadoService)));
            hosts.Add(new ServiceHost(typeof(FrotaService)));
            hosts.Add(new ServiceHost(typeof(VendasService)));
            hosts.Add(new ServiceHost(typeof(RacaoService)));
            hosts.Add(new ServiceHost(typeof(EstoquesService2)));
            hosts.Add(new ServiceHost(typeof(FinanceiroService3)));
            hosts.Add(new ServiceHost(typeof(ServicosService)));
            hosts.Add(new ServiceHost(typeof(ServicosService2)));
            hosts.Add(new ServiceHost(typeof(IntegracaoService)));
            hosts.Add(new ServiceHost(typeof(CompartilhamentoDeDocumentosService)));
            hosts.Add(new ServiceHost(typeof(IRPFService)));
            hosts.Add(new ServiceHost(typeof(PecuariaService)));
            hosts.Add(new ServiceHost(typeof(IntegracaoFrotasService)));

            hosts.Add(new ServiceHost(typeof(MobileAPIService)));
			hosts.Add(new ServiceHost(typeof(AdministracaoAPIService)));
            hosts.Add(new ServiceHost(typeof(FinanceiroAPIService)));
            hosts.Add(new ServiceHost(typeof(EstoquesAPIService)));
            hosts.Add(new ServiceHost(typeof(ContabilidadeGerencialAPIService)));
			hosts.Add(new ServiceHost(typeof(VendasAPIService)));
			hosts.Add(new ServiceHost(typeof(ComprasAPIService)));
            hosts.Add(new ServiceHost(typeof(ServicosAPIService)));
			hosts.Add(new ServiceHost(typeof(PecuariaAPIService)));
			hosts.Add(new ServiceHost(typeof(IntegracaoAPIService)));
			hosts.Add(new ServiceHost(typeof(ControleAgricolaAPIService)));
			hosts.Add(new ServiceHost(typeof(IrpfAPIService)));
			hosts.Add(new ServiceHost(typeof(GraosAPIService)));
			hosts.Add(new ServiceHost(typeof(RacoesAPIService)));
			hosts.Add(new ServiceHost(typeof(PlanejamentoAgricolaAPIService)));
			hosts.Add(new ServiceHost(typeof(ImobilizadoAPIService)));
			hosts.Add(new ServiceHost(typeof(FrotaAPIService)));
			hosts.Add(new ServiceHost(typeof(PackingAPIService)));
		}

		private void openHosts() {
			LoggerWriter.Write("Iniciando hosts...");
			try {
				foreach (ServiceHost host in hosts) {
					// Hosts open in list order. The first exception ends the loop, so any host
					// after the failing one stays unopened.
					host.Open();
				}
				LoggerWriter.Write("Hosts Ok.");
			} catch (Exception e) {
				LoggerWriter.Write("Falta ao iniciar hosts. " + e.Message);
            }
		}

		private void abortHosts() {
			foreach (ServiceHost host in hosts) {
				host.Abort();
			}
		}

		private bool checkSchema() {
			try {
				// Any exception from the schema update is logged with its message and turned into
				// false, which OnStart uses to stop the service.
				AppDataContext.CheckSchemas();
				LoggerWriter.Write("Esquema atualizado com sucesso.");
				return true;
			} catch (Exception e) {
				LoggerWriter.Write("Falha ao atualizar esquema: " + e.Message);
				return false;
			}
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			// components is disposed only on an explicit Dispose, not from a finalizer.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.ServiceName = "SelleZa Service";
		}

		#endregion
	}
}
