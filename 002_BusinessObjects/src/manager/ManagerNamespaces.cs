// A namespace that VariedadeManager imports (using Constants.enums;) and from which it uses nothing.
// An empty namespace of another assembly is not visible here, so it is declared in this assembly
// too, so the import resolves; no type is needed.
namespace Constants.enums
{
}
