// The tests (tests/BriroVia.Tests) read and write a house with the app's own plist library.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BriroVia.Tests")]
