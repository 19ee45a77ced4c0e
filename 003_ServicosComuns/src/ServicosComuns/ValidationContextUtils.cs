/*
 * Gives a display label for the member under validation: the property's Description attribute text
 * if present, else the bare member name, which can be null.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace ServicosComuns;

public static class ValidationContextUtils
{
	public static string? GetDescricaoCampo(this ValidationContext contexto)
	{
		if (contexto.ObjectType != null && !string.IsNullOrEmpty(contexto.MemberName))
		{
			// GetProperty finds only public properties, so other members fall back to their name.
			var propertyInfo = contexto.ObjectType.GetProperty(contexto.MemberName);
			if (propertyInfo != null)
			{
				var descricaoAttribute = propertyInfo.GetCustomAttribute<DescriptionAttribute>();
				if (descricaoAttribute != null)
				{
					return descricaoAttribute.Description;
				}
			}
		}

		return contexto.MemberName;
	}
}
