/*
 * Finds every public type whose name ends in "Tests", makes one instance of each, and runs every
 * public instance method it declares, printing PASS or FAIL per method and a total.
 */
using System;
using System.Linq;
using System.Reflection;

namespace MeterView.Tests
{
    /// <summary>
    /// Runs each public method of the test classes against the meter stand-in and returns the
    /// number of failures.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms controls need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main()
        {
            int passed = 0, failed = 0;
            foreach (Type type in typeof(Program).Assembly.GetTypes().Where(t => t.IsPublic && t.Name.EndsWith("Tests")))
            {
                object tests = Activator.CreateInstance(type);
                // DeclaredOnly keeps inherited object methods such as ToString out of the run.
                foreach (MethodInfo test in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    try
                    {
                        test.Invoke(tests, null);
                        passed++;
                        Console.WriteLine("PASS " + type.Name + "." + test.Name);
                    }
                    catch (TargetInvocationException e)
                    {
                        // The assertion's own exception is the inner one, since Invoke wraps it.
                        failed++;
                        Console.WriteLine("FAIL " + type.Name + "." + test.Name + ": " + e.InnerException);
                    }
                }
            }
            Console.WriteLine(passed + " passed, " + failed + " failed");
            // The failure count becomes the exit code, so zero means all passed.
            return failed;
        }
    }
}
