// Test classes run one after another: Mono's configuration system is not safe to load from
// several threads at once (a class would then find no "SelleZa" connection), and the stand-in
// databases share one folder.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
