// Namespaces that files use without importing them.
// ResourceCache is one class whose parts stood in five namespaces; they are joined in GameData, and
// the files that use it by its bare name see it from there.
global using GameData;
// The button enums stand in the namespaces that their qualified uses name; the other files use them bare.
global using ButtonEvents;
global using ButtonAlignment;
// Types of the plist value library that some files name without importing their namespace.
global using Serialization;
global using Flags;
global using Fetchers;
global using ExtensionMethods;
