using System;
using GALROTEC.Framework.Configuracao;
using ServicosComuns;

// Exemplo das duas bibliotecas: criptografa e descriptografa um texto e formata um CPF.
var criptografia = new ServicoDeCriptografia();
string criptografado = criptografia.GerarCriptografiaSimples("Olá, Metadados!");

Console.WriteLine("Criptografado:    " + criptografado);
Console.WriteLine("Descriptografado: " + criptografia.DescriptografarCriptografiaSimples(criptografado));
Console.WriteLine("CPF formatado:    " + "12345678909".ToFormatCPF());
