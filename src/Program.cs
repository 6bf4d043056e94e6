/*
 * A console calculator that asks how many numbers to combine (2 to 5), then reads a first number,
 * an operator and a second number, and prints that step. Each further number is applied to the
 * running result through its own operator, so evaluation goes strictly left to right with no
 * precedence. Labels and goto form the loops: a bad entry jumps back to the prompt that produced
 * it, and pressing "c" at the end jumps back to the start. All state lives in locals of Main, and
 * risultato carries the running total from step to step.
 */
namespace Calcolatrice2
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // risultato starts at 0 because the compiler cannot prove that any switch case assigns
            // it, since the switches have no default branch, and the later prints read it.
            double risultato = 0, risultatoPrecedente;
            double numero1, numero2;
            Console.WriteLine("Benvenuti nella versione 2 della calcolatrice");
        // This label is the restart point for a bad count and for a new calculation after "c".
        // Earlier values stay in the variables, but each later step assigns them again before
        // reading them.
        inizio:
            Console.WriteLine("Quanti numeri vuoi utilizzare");
            int numeri;
            // TryParse rejects anything that is not a whole number, such as "3.5" or an empty
            // line, without throwing. The accepted range 2..5 decides which of the later blocks
            // run.
            if (int.TryParse(Console.ReadLine(), out numeri))
            {
                if (numeri < 2)
                {
                    Console.WriteLine("Il minimo di numeri utilizzabili è 2");
                    goto inizio;
                }
                if (numeri > 5)
                {
                    Console.WriteLine("Il massimo di numeri utilizzabil è 5");
                    goto inizio;
                }
            }
            else
            {
                Console.WriteLine("Hai sbagliato carattere");
                goto inizio;
            }
        numero1:
            Console.WriteLine("Scegli il primo numero");
            // double.TryParse follows the current culture, so whether "2,5" or "2.5" is accepted
            // depends on the machine's settings.
            if (!double.TryParse(Console.ReadLine(), out numero1))
            {
                Console.WriteLine("Hai sbagliato carattere");
                goto numero1;
            }
        operazione1:
            Console.WriteLine("Scegli l'operatore  (+ - * /)");
            string operatore = Console.ReadLine();
            // The check uses exact string equality, so input with spaces around the symbol, such
            // as " +", is rejected and asked for again.
            if (operatore != "+" && operatore != "-" && operatore != "*" && operatore != "/")
            {
                Console.WriteLine("Hai sbagliato carattere");
                goto operazione1;
            }
        numero2:
            Console.WriteLine("Scegli il secondo numero");
            if (!double.TryParse(Console.ReadLine(), out numero2))
            {
                Console.WriteLine("Hai sbagliato carattere");
                goto numero2;
            }
            // These are double operations, so dividing by 0 does not throw: for example 5 / 0
            // prints Infinity and 0 / 0 prints NaN. Later steps then carry that value forward.
            switch (operatore)
            {
                case "+":
                    risultato = numero1 + numero2;
                    break;
                case "-":
                    risultato = numero1 - numero2;
                    break;
                case "*":
                    risultato = numero1 * numero2;
                    break;
                case "/":
                    risultato = numero1 / numero2;
                    break;
            }
            Console.WriteLine($"{numero1} {operatore} {numero2} = {risultato}");
            // risultatoPrecedente holds the result before each later step, so the printed line
            // shows the left operand that step actually used, e.g. "5 * 4 = 20".
            risultatoPrecedente = risultato;
            // Each extra block applies one more operator to the running result with no precedence,
            // e.g. 2 + 3 then * 4 gives 5 and then 20, not 14.
            if (numeri >= 3)
            {
            operazione2:
                Console.WriteLine("Scegli l'operatore  (+ - * /)");
                operatore = Console.ReadLine();
                if (operatore != "+" && operatore != "-" && operatore != "*" && operatore != "/")
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto operazione2;
                }
            numero3:
                Console.WriteLine("Scegli il terzo numero");
                // numero1 is reused to hold the third and each later number. The first operand is
                // no longer needed here, because risultato already contains it.
                if (!double.TryParse(Console.ReadLine(), out numero1))
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto numero3;
                }
                switch (operatore)
                {
                    case "+":
                        risultato = risultato + numero1;
                        break;
                    case "-":
                        risultato = risultato - numero1;
                        break;
                    case "*":
                        risultato = risultato * numero1;
                        break;
                    case "/":
                        risultato = risultato / numero1;
                        break;
                }
                Console.WriteLine($"{risultatoPrecedente} {operatore} {numero1} = {risultato}");
                risultatoPrecedente = risultato;
            }
            // The count checks are separate ifs and not else branches, so a count of 5 runs this
            // block and the ones before and after it in order.
            if (numeri >= 4)
            {
            operazione3:
                Console.WriteLine("Scegli l'operatore  (+ - * /)");
                operatore = Console.ReadLine();
                if (operatore != "+" && operatore != "-" && operatore != "*" && operatore != "/")
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto operazione3;
                }
            numero4:
                Console.WriteLine("Scegli il quarto numero");
                if (!double.TryParse(Console.ReadLine(), out numero1))
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto numero4;
                }
                switch (operatore)
                {
                    case "+":
                        risultato = risultato + numero1;
                        break;
                    case "-":
                        risultato = risultato - numero1;
                        break;
                    case "*":
                        risultato = risultato * numero1;
                        break;
                    case "/":
                        risultato = risultato / numero1;
                        break;
                }
                Console.WriteLine($"{risultatoPrecedente} {operatore} {numero1} = {risultato}");
                risultatoPrecedente = risultato;
            }
            // This last block is the fifth number, the most that the count check at the start
            // allows.
            if (numeri >= 5)
            {
            operazione4:
                Console.WriteLine("Scegli l'operatore  (+ - * /)");
                operatore = Console.ReadLine();
                if (operatore != "+" && operatore != "-" && operatore != "*" && operatore != "/")
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto operazione4;
                }
            numero5:
                Console.WriteLine("Scegli il quinto numero");
                if (!double.TryParse(Console.ReadLine(), out numero1))
                {
                    Console.WriteLine("Hai sbagliato carattere");
                    goto numero5;
                }
                switch (operatore)
                {
                    case "+":
                        risultato = risultato + numero1;
                        break;
                    case "-":
                        risultato = risultato - numero1;
                        break;
                    case "*":
                        risultato = risultato * numero1;
                        break;
                    case "/":
                        risultato = risultato / numero1;
                        break;
                }
                Console.WriteLine($"{risultatoPrecedente} {operatore} {numero1} = {risultato}");
                risultatoPrecedente = risultato;
            }
            Console.WriteLine("Premere \"c\" per riutilizzare la calcolatrice\nPremere un altro tasto per chiudere il programma");
            // ReadKey(true) reads one key without echoing it. Only a lowercase 'c' restarts, so
            // 'C' or any other key lets Main return and the program ends.
            ConsoleKeyInfo key = Console.ReadKey(true);
            if (key.KeyChar == 'c')
                goto inizio;
        }
    }
}
