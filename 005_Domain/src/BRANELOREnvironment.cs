// Namespace that LavouraBO imports (using BRANELOREnvironment;) and from which it uses nothing.
// It is declared here so that import resolves; no type is needed.
namespace BRANELOREnvironment
{
}
