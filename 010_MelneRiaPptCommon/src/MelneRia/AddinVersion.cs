/*
 * Returns the version string of the assembly holding this code, via
 * Utils.GetAssemblyVersionString.
 */
namespace MelneRia {
    using System.Reflection;

    public static class AddinVersion
    {
        public static string GetAddinVerString()
        {
            var executingAssembly = Assembly.GetExecutingAssembly();

            return Utils.GetAssemblyVersionString(executingAssembly);
        }
    }
}
