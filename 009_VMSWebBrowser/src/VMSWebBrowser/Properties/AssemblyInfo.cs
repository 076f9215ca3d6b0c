using System.Runtime.CompilerServices;

// The URL building (WebGotoStepHelper) is tested from the test assembly.
[assembly: InternalsVisibleTo("VMS.Tests")]
