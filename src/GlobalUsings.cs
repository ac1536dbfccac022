// Namespaces that files use without importing them.
// ResourceCache is one class whose parts stood in five namespaces; they are joined in UccuobJueCRamR7FGBS, and
// the files that use it by its bare name see it from there.
global using UccuobJueCRamR7FGBS;
// The button enums stand in the namespaces that their qualified uses name; the other files use them bare.
global using N0L2ngytema2ODqLiKc;
global using NnZSmyywIWrWtpdM7pk;
// Types of the plist value library that some files name without importing their namespace.
global using Serialization;
global using Flags;
global using Fetchers;
global using ExtensionMethods;
