// PropertyChanged.Fody weaves every class that implements INotifyPropertyChanged. These DTOs
// notify by hand through shared PropertyChangedEventArgs (Args) or a property expression, which
// the weaver cannot see, so weaving them would raise every notification twice: they stay out.
[assembly: PropertyChanged.FilterType(@"^(?!DataTransfer\.DTO\.(ContratoDeArmazenagemDTO|TaxaReferencialDTO|FiltroDaDemonstracaoDeFluxoDeCaixaDTO|ArvoreDeContratosDeVendaDeGraosDTO)\b)")]
