/*
 * Parses a text spec of nested collection paging into a tree and applies it to a list through
 * expression trees. TransformaStringEmPaginacao turns entries like "(A.B,0,10)" into one node per
 * path segment, sharing nodes between entries with a common prefix. PaginarEncadeado then builds a
 * projection e => new T { ... } with ConstruirExpressaoPaginacao, which copies unmatched
 * properties, rebuilds matched collections and applies Skip/Take where a node is flagged. The
 * result is a list of new objects; the input elements are not altered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using ServicosComuns;
using System.Text.RegularExpressions;

/// <summary>
/// Propriedade holds a single path segment, not a full path. Paginar is set only on nodes that end
/// an entry, so intermediate nodes keep Inicio and Quantidade at zero.
/// </summary>
public class PaginacaoInterna
{
    public string Propriedade { get; set; }
    public int Inicio { get; set; }
    public int Quantidade { get; set; }
    public bool Paginar { get; set; }
    public List<PaginacaoInterna> Filhos { get; set; } = new List<PaginacaoInterna>();

    public static List<PaginacaoInterna> TransformaStringEmPaginacao(string paginacaoEmTexto)
    {
        // Splits only at a comma right after a closing parenthesis, so "(A,0,5), (B.C,2,3)" yields
        // "(A,0,5)" and "(B.C,2,3)" and the commas inside each entry survive.
        var paginacao = Regex.Split(paginacaoEmTexto, @"(?<=\)),\s*");
        if(paginacao.Length == 0) return null;

        var paginacoesEmLista = new List<PaginacaoInterna>();
        var dicionarioPaginacoes = new Dictionary<string, PaginacaoInterna>();
        foreach (var p in paginacao)
        {
            // Trimming strips the parentheses, then the inner commas give name, start and count.
            // Entries without exactly three parts are skipped silently, and a non-numeric start or
            // count makes int.Parse throw.
            var paginaInternaInfo = p.Trim('(', ')').Split(",");
            
            if (paginaInternaInfo.Length == 3)
            {
                string propriedade = paginaInternaInfo[0];
                int inicio = int.Parse(paginaInternaInfo[1]);
                int quantidade = int.Parse(paginaInternaInfo[2]);
                var propriedades = propriedade.Split(".");

                // Paths of more than five segments are rejected with an exception.
                if(propriedades.Length > 5){
                    throw new Exception("Limite de profundidade atingido, revise sua paginação interna.");
                }

                PaginacaoInterna paginacaoAtual = null;
                string caminhoAtual = "";
                // Walks the path keyed by prefix, "B" then "B.C". An existing node is reused; a
                // new one is attached under the previous segment or, for the first segment, added
                // as a root.
                for(int i = 0; i < propriedades.Length; i++){
                    caminhoAtual += (i > 0 ? "." : "") + propriedades[i];

                    if(!dicionarioPaginacoes.TryGetValue(caminhoAtual, out var paginacaoExistente)){
                        paginacaoExistente = new PaginacaoInterna { Propriedade = propriedades[i] };
                        if(paginacaoAtual != null) paginacaoAtual.Filhos.Add(paginacaoExistente);
                        else paginacoesEmLista.Add(paginacaoExistente);

                        dicionarioPaginacoes[caminhoAtual] = paginacaoExistente;
                    }
                    paginacaoAtual = paginacaoExistente;
                }
                // Only the last segment gets the numbers and Paginar. If the same path appears
                // twice, the later entry overwrites the earlier values.
                if(paginacaoAtual != null){
                    paginacaoAtual.Inicio = inicio;
                    paginacaoAtual.Quantidade = quantidade;
                    paginacaoAtual.Paginar = true;
                }

            }
        }
        return paginacoesEmLista;
    }
}

public static class PaginacaoInternaQueryExtension
{
    public static List<T> PaginarEncadeado<T>(this List<T> lista, List<PaginacaoInterna> paginacao)
    {
        // A null spec returns the same list instance; otherwise every element is replaced by a
        // newly constructed T.
        if(paginacao == null) return lista;

        var queryable = lista.AsQueryable();
        var parameter = Expression.Parameter(typeof(T), "e");

        var body = ConstruirExpressaoPaginacao(parameter, paginacao);
        Expression<Func<T, T>> selectExpression = Expression.Lambda<Func<T, T>>(body, parameter);

        return queryable.Select(selectExpression).ToList();
    }

    /// <summary>
    /// Builds AsQueryable(source).Skip(Inicio).Take(Quantidade) over the element type. With Inicio
    /// 5 and Quantidade 2 on ten items, it keeps the sixth and seventh.
    /// </summary>
    private static Expression PaginarPropriedade(Expression propriedade, PaginacaoInterna paginacao)
    {
        var typeOfChild = propriedade.Type.GetGenericArguments()[0];
        var asQueryable = Expression.Call(typeof(Queryable), "AsQueryable", new Type[] { typeOfChild }, new Expression[] { propriedade });
        var skip = Expression.Call(typeof(Queryable), "Skip", new Type[] { typeOfChild }, asQueryable, Expression.Constant(paginacao.Inicio));

        return Expression.Call(typeof(Queryable), "Take", new Type[] { typeOfChild },
            skip, Expression.Constant(paginacao.Quantidade));
    }

    private static Expression ConstruirExpressaoPaginacao(ParameterExpression parameter, List<PaginacaoInterna> paginacoes)
    {
        // Builds T with its parameterless constructor and binds every public property, so the type
        // needs one and each property must be writable. Properties match segments by exact,
        // case-sensitive name.
        var newExpression = Expression.New(parameter.Type);
        List<MemberBinding> memberBindings = new List<MemberBinding>();

        var properties = parameter.Type.GetProperties();
        foreach (var property in properties)
        {
            var type = property.PropertyType;
            var paginacao = paginacoes.FirstOrDefault(x => x.Propriedade.Equals(property.Name, StringComparison.Ordinal));
            if (paginacao == null)
            {
                // Unmatched properties are copied by assignment, so nested objects not named in
                // the spec are shared with the source element.
                memberBindings.Add(Expression.Bind(property, Expression.Property(parameter, property)));
            }
            else
            {
                var lambdaParam = Expression.Parameter(type.GetGenericArguments()[0], "nested");
                // A node without children always ends a path and so is always paged. ToList
                // materialises the result, so the property type must accept a List of its element
                // type.
                if (paginacao.Filhos.Count == 0)
                {
                    var expressaoPaginacao = PaginarPropriedade(Expression.Property(parameter, property), paginacao);

                    var expressaoPaginacaoToList = Expression.Call(typeof(Enumerable), "ToList",
                        new Type[] { type.GetGenericArguments()[0] },
                        expressaoPaginacao);

                    memberBindings.Add(Expression.Bind(property, expressaoPaginacaoToList));
                }
                else
                {
                    // With children, each element is rebuilt by a recursive nested projection
                    // before this level's own Skip/Take, which applies only if this segment itself
                    // ended an entry.
                    var lambda = Expression.Lambda(ConstruirExpressaoPaginacao(lambdaParam, paginacao.Filhos), lambdaParam);
                    var selectMethod = typeof(Queryable).GetMethods().First(x =>x.Name == "Select" && x.GetParameters().Length == 2)
                        .MakeGenericMethod(new[] { type.GetGenericArguments()[0], type.GetGenericArguments()[0] });

                    var collectionAsQueryable = Expression.Call(typeof(Queryable), "AsQueryable",
                        new Type[] { type.GetGenericArguments()[0] },
                        Expression.Property(parameter, property));

                    var selectCall = Expression.Call(selectMethod, collectionAsQueryable, lambda);

                    Expression result;
                    if (paginacao.Paginar)
                    {
                        var expressaoPaginacao = PaginarPropriedade(selectCall, paginacao);
                        result = Expression.Call(typeof(Enumerable), "ToList",
                            new Type[] { type.GetGenericArguments()[0] },
                            expressaoPaginacao);
                    }
                    else
                    {
                        result = Expression.Call(typeof(Enumerable), "ToList",
                            new Type[] { type.GetGenericArguments()[0] },
                            selectCall);
                    }

                    memberBindings.Add(Expression.Bind(property, result));
                }
            }
        } 

        return Expression.MemberInit(newExpression, memberBindings);

    }
}
