// Does the part of a COM client program: mono Example.exe HOST PORT [SQL ...]
using System;
using System.Linq;
using KNmPaplaBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            var papla = new KNmPapla();
            // Points the client at the host and port given as the first two arguments before it
            // logs in; each argument after those is run as one SQL statement.
            papla.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            var codigo = papla.ProgramLogin(new object[] { "Example", "1.0", "" }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + codigo + " " + Texto(datos) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + papla.BuscarFechaServidor());
            foreach (var sql in args.Skip(2))
            {
                codigo = papla.EjecutarSQL(new object[] { sql }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + Texto(datos) + " " + error);
            }
            papla.Dispose();
        }

        static string Texto(object valor)
        {
            var arr = valor as object[];
            // Nested arrays print recursively as bracketed lists, so a result of one row holding
            // "x" prints as [[x]], and a null value prints as an empty string.
            return arr == null ? Convert.ToString(valor) : "[" + string.Join(", ", arr.Select(Texto)) + "]";
        }
    }
}
