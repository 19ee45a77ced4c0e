/*
 * Tests the collection helpers. PaginarEncadeado pages lists at several nesting levels of an
 * object graph from a text description. ListUtils adds without repeats, splits lists into blocks
 * and joins values. SacoConcorrente is drained by several threads at once. Pedido and Item provide
 * two levels of nested lists for the paging test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServicosComuns.ProcessosECalculos.Colecoes;
using ServicosComuns.Utils;
using Xunit;

namespace ServicosComuns.Tests
{
    /// <summary>Paginação encadeada, listas e coleções concorrentes.</summary>
    public class ColecoesTestes
    {
        public class Pedido
        {
            public int Id { get; set; }
            public List<Item> Itens { get; set; }
            public List<int> Codigos { get; set; }
        }

        public class Item
        {
            public string Nome { get; set; }
            public List<Item> Partes { get; set; } = new List<Item>();
        }

        /// <summary>
        /// The parts are leaf items, each with an empty Partes list.
        /// </summary>
        private static Item NovoItem(string nome, params string[] partes) => new Item { Nome = nome, Partes = partes.Select(x => new Item { Nome = x }).ToList() };

        [Fact]
        public void PaginaListasEncadeadasPelaPaginacaoEmTexto()
        {
            var pedidos = new List<Pedido>
            {
                new Pedido { Id = 1, Codigos = new List<int> { 1, 2, 3, 4 }, Itens = new List<Item> { NovoItem("a", "a1", "a2", "a3"), NovoItem("b", "b1", "b2"), NovoItem("c") } },
            };

            // Each tuple is a property path followed by skip and take. Itens skip 1 take 2 gives b
            // and c, b's parts skip 1 take 1 gives b2, and Codigos skip 2 take 5 gives 3 and 4.
            var paginacao = PaginacaoInterna.TransformaStringEmPaginacao("(Itens,1,2), (Itens.Partes,1,1), (Codigos,2,5)");
            var pagina = pedidos.PaginarEncadeado(paginacao).Single();

            Assert.Equal(1, pagina.Id);
            Assert.Equal(new[] { "b", "c" }, pagina.Itens.Select(x => x.Nome));
            Assert.Equal(new[] { "b2" }, pagina.Itens[0].Partes.Select(x => x.Nome));
            // Item c has no parts, so skipping one leaves it empty.
            Assert.Empty(pagina.Itens[1].Partes);
            Assert.Equal(new[] { 3, 4 }, pagina.Codigos);
            // A null paging returns the very same list instance.
            Assert.Same(pedidos, pedidos.PaginarEncadeado(null));
        }

        [Fact]
        public void PaginacaoAlemDeCincoNiveisELimitada()
        {
            // A.B.C.D.E.F has six levels, one past the limit of five.
            var erro = Assert.Throws<Exception>(() => PaginacaoInterna.TransformaStringEmPaginacao("(A.B.C.D.E.F,0,1)"));
            Assert.Contains("Limite de profundidade", erro.Message);
        }

        [Fact]
        public void ListUtilsAdicionaSemRepetirDivideEmBlocosEConcatena()
        {
            var lista = new List<int> { 1 };
            Assert.False(lista.AddIfNotExists(1));
            Assert.True(lista.AddIfNotExists(2));
            Assert.Equal(new[] { 1, 2 }, lista);

            var blocos = new List<int> { 1, 2, 3, 4, 5 }.Bloco(2).ToList();
            // Five elements in blocks of two give 2, 2, 1; the last block holds the remainder.
            Assert.Equal(new[] { 2, 2, 1 }, blocos.Select(x => x.Count));
            // A block size of 0 still gives three blocks for three elements.
            Assert.Equal(3, new List<int> { 1, 2, 3 }.Bloco(0).Count());

            var itens = new List<Item> { new Item { Nome = "a" }, null, new Item { Nome = "" }, new Item { Nome = "b" } };
            // The null entry and the empty name are skipped, so only a and b are joined.
            Assert.Equal("a;b", ListUtils.ConcatenarStringDeVetor(itens, "Nome", ";"));
            // A string is not a list of items, so the result is empty.
            Assert.Equal("", ListUtils.ConcatenarStringDeVetor("texto", "Nome", ";"));
        }

        [Fact]
        public void SacoConcorrenteConsomeEmParaleloELimpa()
        {
            var saco = new SacoConcorrente<int>(Enumerable.Range(1, 100));
            var consumidos = new System.Collections.Concurrent.ConcurrentBag<int>();

            // Four workers drain the same bag at once, and every value they get lands in a
            // thread-safe bag.
            System.Threading.Tasks.Parallel.For(0, 4, _ => { foreach (var x in saco.ConsumirParalelo()) consumidos.Add(x); });

            // The sorted result equals 1..100, so each value was consumed exactly once, none lost
            // and none repeated.
            Assert.Equal(Enumerable.Range(1, 100), consumidos.OrderBy(x => x));
            Assert.True(saco.IsEmpty);

            saco = new SacoConcorrente<int>(new[] { 1, 2 });
            // Clear empties the bag without consuming its items.
            saco.Clear();
            Assert.True(saco.IsEmpty);
        }
    }
}
