/*
 * End-to-end tests for the console calculator, run through a pseudo-terminal. Run starts the
 * program under script and sends each step only after its prompt has appeared the right number of
 * times, as checked by WaitFor. It then strips terminal escapes and the echo of typed input from
 * the collected output. The three facts check the chained results, the re-asking after bad input,
 * and that "c" restarts the program while another key ends it with exit code 0.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Calcolatrice2
{
    /// <summary>
    /// Runs the built program as its users do, in a terminal made by util-linux script, types the
    /// given input into it and checks the lines it printed.
    /// </summary>
    public class ProgramTests
    {
        const string CountQuestion = "Quanti numeri vuoi utilizzare";
        const string LastKeyQuestion = "Premere un altro tasto per chiudere il programma";
        /// <summary>
        /// Bounds each wait for a prompt and the wait for the program to exit.
        /// </summary>
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Writes each step once the program asks for it: a single key once the last key is asked,
        /// other lines once the count is asked, each question counted anew. Returns the program's
        /// own lines, without the terminal's escapes and the echo of what was typed, and its exit
        /// code.
        /// </summary>
        static (List<string> Lines, int ExitCode) Run(params string[] steps)
        {
            // -q silences script's own messages, -e makes script exit with the command's exit code
            // so ExitCode reflects the program, and /dev/null discards the typescript file.
            var start = new ProcessStartInfo("script", "-qec \"dotnet Calcolatrice2.dll\" /dev/null")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            var output = new StringBuilder();
            using var process = new Process { StartInfo = start };
            // The handler runs on another thread while WaitFor reads, so both lock the builder;
            // the null Data at end of stream becomes an empty line that the filter below drops.
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            try
            {
                int keys = 0, counts = 0;
                foreach (var step in steps)
                {
                    // Example: in Run("2\n1\n+\n1\n", "c", "2\n6\n/\n3\n", "q") the steps wait for
                    // count prompt 1, key prompt 1, count prompt 2 and key prompt 2 in turn.
                    if (step.Length == 1)
                        WaitFor(output, LastKeyQuestion, ++keys);
                    else
                        WaitFor(output, CountQuestion, ++counts);
                    // A step's lines are written all at once; the prompts after the count question
                    // read them from buffered input.
                    process.StandardInput.Write(step);
                    process.StandardInput.Flush();
                }
                bool ended = process.WaitForExit(Limit);
                lock (output)
                    Assert.True(ended, "the program did not end:\n" + output);
                // The timed WaitForExit can return before the asynchronous output is drained; this
                // call waits for the redirected stream to reach its end.
                process.WaitForExit();
            }
            finally
            {
                // Runs when an assertion fails or a wait times out, killing script together with
                // its child.
                if (!process.HasExited)
                    process.Kill(true);
            }
            // Each typed line is echoed by the terminal; any printed line equal to a typed line is
            // dropped along with the echo.
            var typed = string.Concat(steps).Split('\n');
            // Removes CSI sequences such as cursor or mode switches, plus the two-byte keypad mode
            // escapes.
            var lines = Regex.Replace(output.ToString(), @"\x1b(\[[0-9;?]*[A-Za-z]|[=>])", "")
                .Split('\n')
                .Select(line => line.Trim('\r'))
                .Where(line => line != "" && !typed.Contains(line))
                .ToList();
            return (lines, process.ExitCode);
        }

        static void WaitFor(StringBuilder output, string text, int times)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                string printed;
                lock (output)
                    printed = output.ToString();
                // Counts occurrences in the whole output so far, so the n-th question needs n
                // matches.
                if (Regex.Matches(printed, Regex.Escape(text)).Count >= times)
                    return;
                if (clock.Elapsed >= Limit)
                    Assert.Fail($"\"{text}\" was not printed:\n{printed}");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void FoldsFiveNumbersLeftToRight()
        {
            var (lines, _) = Run("5\n1\n+\n2\n*\n3\n-\n4\n/\n5\n", "x");

            Assert.Equal(new[] { "1 + 2 = 3", "3 * 3 = 9", "9 - 4 = 5", "5 / 5 = 1" },
                lines.Where(line => line.Contains(" = ")));
        }

        [Fact]
        public void WrongInputIsAskedAgain()
        {
            // "abc" is not a number, 1 is below the minimum, 6 is above the maximum, and 2 is
            // accepted; then "z" is rejected as a number and "%" as an operator.
            var (lines, _) = Run("abc\n1\n6\n2\nz\n7\n%\n*\nz\n3\n", "x");

            Assert.Equal(new[]
            {
                "Benvenuti nella versione 2 della calcolatrice",
                CountQuestion, "Hai sbagliato carattere",
                CountQuestion, "Il minimo di numeri utilizzabili è 2",
                CountQuestion, "Il massimo di numeri utilizzabil è 5",
                CountQuestion,
                "Scegli il primo numero", "Hai sbagliato carattere",
                "Scegli il primo numero",
                "Scegli l'operatore  (+ - * /)", "Hai sbagliato carattere",
                "Scegli l'operatore  (+ - * /)",
                "Scegli il secondo numero", "Hai sbagliato carattere",
                "Scegli il secondo numero",
                "7 * 3 = 21",
                "Premere \"c\" per riutilizzare la calcolatrice", LastKeyQuestion,
            }, lines);
        }

        [Fact]
        public void KeyCStartsAgainAndAnotherKeyCloses()
        {
            var (lines, exitCode) = Run("2\n1\n+\n1\n", "c", "2\n6\n/\n3\n", "q");

            // The line right after the first closing prompt must be a new count question, which
            // shows "c" restarted the program.
            Assert.Equal(CountQuestion, lines[lines.IndexOf(LastKeyQuestion) + 1]);
            Assert.Equal(new[] { "1 + 1 = 2", "6 / 3 = 2" }, lines.Where(line => line.Contains(" = ")));
            Assert.Equal(LastKeyQuestion, lines.Last());
            Assert.Equal(0, exitCode);
        }
    }
}
