using System.Reflection;

// DevBaseInfos.RefreshDeviceType reads this library's file version.
[assembly: AssemblyFileVersion("1.0.0.0")]
