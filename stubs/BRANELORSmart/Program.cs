namespace BRANELORSmartStandIn { static class Program { static void Main(string[] args) { } } }
