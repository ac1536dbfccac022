using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

[assembly: AssemblyVersion ( "1.0.0.0" )]

[assembly: TargetFramework ("MonoAndroid,Version=v10.0", FrameworkDisplayName = "")]
