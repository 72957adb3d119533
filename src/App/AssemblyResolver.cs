/*
 * Registers handlers for the AppDomain's assembly and resource resolve events, then loads an
 * assembly named from the executing assembly into the current AppDomain and keeps it in
 * assemblyForResources, all once per process from the static constructor.
 */
using System;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
namespace App
{
    internal sealed partial class AssemblyResolver
    {
        private static readonly Assembly assemblyForResources;

        static AssemblyResolver()
        {
            // The handlers are attached before the Assembly.Load below, so a failed lookup during
            // that load already reaches them.
            AppDomain.CurrentDomain.AssemblyResolve += Current_AssemblyResolve;
            AppDomain.CurrentDomain.ResourceResolve += Current_ResourceResolve;

            Assembly curAsm = Assembly.GetExecutingAssembly();

            string resourceName = getResourceFilesName(curAsm);

            // Load into current AppDomain
            assemblyForResources = Assembly.Load(resourceName);
        }
    }

}
