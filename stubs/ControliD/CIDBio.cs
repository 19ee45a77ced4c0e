// Substituto (stand-in) do SDK do leitor biométrico ControliD iDBio, que não pode ser obtido aqui.
// O "dedo no leitor" é o próximo arquivo de imagem (PNG ou BMP), em ordem de nome, da pasta indicada
// pela variável de ambiente CIDBIO_DIGITAIS. Sem essa pasta, não há leitor conectado.
// Qualidade, template, comparação e junção de templates são calculados a partir das imagens.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ControliD
{
    public enum RetCode
    {
        Success = 0,
        ErrorNoDeviceFound = -2,
        NoEventObject = -3,
        ErrorExtractingTemplate = -4,
        ErrorInvalidTemplate = -5,
        ErrorNotInit = -6,
    }

    public class CIDBio
    {
        public const string VariavelDaPasta = "CIDBIO_DIGITAIS";
        private const int TamanhoDoBloco = 16;
        private const int PontuacaoMaxima = 20000;

        private static Queue<string> _digitais;

        public static RetCode Init()
        {
            string pasta = Environment.GetEnvironmentVariable(VariavelDaPasta);

            if (string.IsNullOrEmpty(pasta) || !Directory.Exists(pasta))
                return RetCode.ErrorNoDeviceFound;

            _digitais = new Queue<string>(Directory.GetFiles(pasta)
                .Where(x => x.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || x.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => Path.GetFileName(x), StringComparer.Ordinal));

            return RetCode.Success;
        }

        public static RetCode Terminate()
        {
            if (_digitais == null)
                return RetCode.ErrorNotInit;

            _digitais = null;
            return RetCode.Success;
        }

        public static string GetErrorMessage(RetCode codigo)
        {
            switch (codigo)
            {
                case RetCode.Success: return "Operação realizada com sucesso";
                case RetCode.ErrorNoDeviceFound: return "Nenhum leitor biométrico conectado";
                case RetCode.NoEventObject: return "Nenhuma digital foi colocada no leitor";
                case RetCode.ErrorExtractingTemplate: return "Não foi possível extrair o template da digital";
                case RetCode.ErrorInvalidTemplate: return "Template inválido";
                case RetCode.ErrorNotInit: return "O leitor não foi iniciado";
                default: return "Erro desconhecido";
            }
        }

        public RetCode CaptureImageAndTemplate(out string template, out byte[] imageBuffer, out uint width, out uint height, out int quality)
        {
            template = null;
            imageBuffer = null;
            width = height = 0;
            quality = 0;

            if (_digitais == null)
                return RetCode.ErrorNotInit;

            if (_digitais.Count == 0)
                return RetCode.NoEventObject;

            using (var imagem = new Bitmap(_digitais.Dequeue()))
            {
                width = (uint)imagem.Width;
                height = (uint)imagem.Height;
                imageBuffer = new byte[imagem.Width * imagem.Height];

                for (int y = 0; y < imagem.Height; y++)
                    for (int x = 0; x < imagem.Width; x++)
                    {
                        Color cor = imagem.GetPixel(x, y);
                        imageBuffer[x + imagem.Width * y] = (byte)((cor.R * 299 + cor.G * 587 + cor.B * 114) / 1000);
                    }
            }

            var blocos = CalcularOrientacoes(imageBuffer, (int)width, (int)height);
            if (blocos.Length == 0)
                return RetCode.ErrorExtractingTemplate;

            double media = imageBuffer.Average(x => (double)x);
            double desvio = Math.Sqrt(imageBuffer.Average(x => (x - media) * (x - media)));
            quality = (int)Math.Round(100 * Math.Min(1, desvio / 50) * blocos.Average(x => x.Coerencia));
            template = ParaTemplate(blocos);

            return RetCode.Success;
        }

        public RetCode MatchTemplates(string template1, string template2, out int score)
        {
            score = 0;
            var blocos1 = DeTemplate(template1);
            var blocos2 = DeTemplate(template2);

            if (blocos1 == null || blocos2 == null || blocos1.Length != blocos2.Length)
                return RetCode.ErrorInvalidTemplate;

            double soma = 0, pesos = 0;
            for (int i = 0; i < blocos1.Length; i++)
            {
                double peso = Math.Min(blocos1[i].Coerencia, blocos2[i].Coerencia);
                soma += peso * Math.Cos(blocos1[i].Angulo - blocos2[i].Angulo);
                pesos += peso;
            }

            score = pesos > 0 ? (int)(Math.Max(0, soma / pesos) * PontuacaoMaxima) : 0;
            return RetCode.Success;
        }

        public RetCode MergeTemplates(string template1, string template2, string template3, out string mergedTemplate)
        {
            mergedTemplate = null;
            var templates = new[] { DeTemplate(template1), DeTemplate(template2), DeTemplate(template3) };

            if (templates.Any(x => x == null || x.Length != templates[0].Length))
                return RetCode.ErrorInvalidTemplate;

            var blocos = new Bloco[templates[0].Length];
            for (int i = 0; i < blocos.Length; i++)
            {
                double cos = templates.Sum(x => x[i].Coerencia * Math.Cos(x[i].Angulo));
                double sen = templates.Sum(x => x[i].Coerencia * Math.Sin(x[i].Angulo));
                blocos[i] = new Bloco { Angulo = Math.Atan2(sen, cos), Coerencia = Math.Sqrt(cos * cos + sen * sen) / templates.Length };
            }

            mergedTemplate = ParaTemplate(blocos);
            return RetCode.Success;
        }

        private struct Bloco
        {
            public double Angulo;    // ângulo dobrado da orientação das cristas, de -π a π
            public double Coerencia; // 0 (sem direção) a 1 (cristas bem definidas)
        }

        private static Bloco[] CalcularOrientacoes(byte[] pixels, int largura, int altura)
        {
            var blocos = new List<Bloco>();

            for (int by = 0; by + TamanhoDoBloco <= altura; by += TamanhoDoBloco)
                for (int bx = 0; bx + TamanhoDoBloco <= largura; bx += TamanhoDoBloco)
                {
                    double gxx = 0, gxy = 0, total = 0;
                    for (int y = Math.Max(by, 1); y < Math.Min(by + TamanhoDoBloco, altura - 1); y++)
                        for (int x = Math.Max(bx, 1); x < Math.Min(bx + TamanhoDoBloco, largura - 1); x++)
                        {
                            double gx = pixels[y * largura + x + 1] - pixels[y * largura + x - 1];
                            double gy = pixels[(y + 1) * largura + x] - pixels[(y - 1) * largura + x];
                            gxx += gx * gx - gy * gy;
                            gxy += 2 * gx * gy;
                            total += gx * gx + gy * gy;
                        }

                    blocos.Add(new Bloco { Angulo = Math.Atan2(gxy, gxx), Coerencia = total > 0 ? Math.Sqrt(gxx * gxx + gxy * gxy) / total : 0 });
                }

            return blocos.ToArray();
        }

        private static string ParaTemplate(Bloco[] blocos)
        {
            var bytes = new byte[blocos.Length * 2];
            for (int i = 0; i < blocos.Length; i++)
            {
                bytes[2 * i] = (byte)Math.Round((blocos[i].Angulo + Math.PI) / (2 * Math.PI) * 255);
                bytes[2 * i + 1] = (byte)Math.Round(blocos[i].Coerencia * 255);
            }
            return Convert.ToBase64String(bytes);
        }

        private static Bloco[] DeTemplate(string template)
        {
            try
            {
                var bytes = Convert.FromBase64String(template);
                if (bytes.Length == 0 || bytes.Length % 2 != 0)
                    return null;

                return Enumerable.Range(0, bytes.Length / 2)
                    .Select(i => new Bloco { Angulo = bytes[2 * i] / 255.0 * 2 * Math.PI - Math.PI, Coerencia = bytes[2 * i + 1] / 255.0 })
                    .ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
