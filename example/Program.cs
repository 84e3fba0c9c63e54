/*
 * Runs the sample batch file through SampleParser with a Batch parameter, user U1 and company C1
 * as the only archive owner, of type Company, then prints the zip's full path and the number of
 * persisted entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlneDex.BatchInput.Common.Listeners;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Fenlalio.CommonLibrary.Entities;

namespace AlneDex.BatchInput.Example
{
    public static class Program
    {
        public static void Main()
        {
            // The app settings are relative to the program's folder, where the sample is copied.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            var parameters = new Dictionary<string, object> { { "Batch", "B-001" } };
            // The owners and owner types are parallel arrays, one pair per archive folder
            // searched.
            string zipPath = new SampleParser().ExecuteFile("Sample/batch.xml", parameters, "U1", "C1", new ConsoleOutputListener(),
                new[] { "C1" }, new[] { "Company" }, new ProcessInfo(), new ApplicationInfo());

            Console.WriteLine("Zip: {0}", Path.GetFullPath(zipPath));
            Console.WriteLine("Persisted entities: {0}", BaseEntity.PersistedEntities.Count);
        }
    }
}
