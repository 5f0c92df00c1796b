/*
 * Builds one predicate from a request object. CreateFilterExpression walks the request's public
 * properties, and IsEmpty drops the ones that hold nothing. Paths maps a property name to one or
 * more member chains, which Member turns into property accesses on the shared parameter x.
 * Condition then compares each chain with the value, using ConvertTo and TypedList to bring values
 * to the member's type and Parameter to wrap them. Conditions of one request member join with
 * OrElse, and conditions of different members join with AndAlso.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Reflection;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Utilities.Common;

namespace Com.Brimedor.Utilities.Helpers
{
    /// <summary>
    /// Builds the filter of a list request over an entity: each request member that holds a value
    /// filters the entity member of the same name (or the members named below), and all of them
    /// must hold. "Search" matches, ignoring case, any of its members; a list matches any of its
    /// values (an enum's by name); another value must be equal. Paging members and members that
    /// are empty or that the entity does not hold filter nothing, so an empty request keeps all.
    /// </summary>
    public static class DynamicHelper
    {
        /// <summary>
        /// Name of the request member that gets the case-insensitive contains match in Condition
        /// instead of equality.
        /// </summary>
        private const string Search = "Search";

        /// <summary>
        /// Keyed by entity type and request member name, with dot-separated chains read by Member.
        /// For example, a Contributor request with OwnerId 5 filters x.Article.OwnerId == 5 rather
        /// than a Contributor.OwnerId.
        /// </summary>
        private static readonly Dictionary<(Type Entity, string Request), string[]> Paths = new()
        {
            [(typeof(Article), Search)] = new[]
            {
                "Title", "Owner.UserName", "Owner.FirstName", "Owner.LastName",
                "Owner.Informations.FirstName", "Owner.Informations.LastName", "Theme.Label"
            },
            [(typeof(Contributor), Search)] = new[]
            {
                "Article.Title", "Fullname", "Article.Owner.UserName", "Article.Owner.FirstName",
                "Article.Owner.LastName", "Article.Owner.Informations.FirstName",
                "Article.Owner.Informations.LastName", "Article.Theme.Label"
            },
            [(typeof(Contributor), "OwnerId")] = new[] { "Article.OwnerId" },
            [(typeof(Contributor), "Resources")] = new[] { "Resource" },
        };

        public static Expression<Func<TEntity, bool>> CreateFilterExpression<TEntity, TRequest>(TRequest request)
        {
            // One parameter shared by every condition, so they can all sit in one lambda body.
            var x = Expression.Parameter(typeof(TEntity), "x");
            Expression body = null;

            if (request is not null)
            {
                foreach (var prop in typeof(TRequest).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Skips paging members and indexers; GetValue on an indexer would need index
                    // arguments.
                    if (prop.DeclaringType == typeof(PaginationRequest) || prop.GetIndexParameters().Length > 0)
                        continue;
                    var value = prop.GetValue(request);
                    if (IsEmpty(value))
                        continue;

                    // Without an entry in Paths, the request member filters the entity member of
                    // its own name.
                    if (!Paths.TryGetValue((typeof(TEntity), prop.Name), out var paths))
                        paths = new[] { prop.Name };
                    var members = paths.Select(p => Member(x, p)).Where(m => m is not null).ToList();
                    // A request member whose every chain is missing or NotMapped on the entity
                    // filters nothing.
                    if (members.Count == 0)
                        continue;

                    // Any path may match. For example, Search "ab" on Article gives Title contains
                    // "ab" OR Owner.UserName contains "ab" OR the other listed chains.
                    var condition = members
                        .Select(m => Condition(m, value, prop.Name))
                        .Aggregate(Expression.OrElse);
                    body = body is null ? condition : Expression.AndAlso(body, condition);
                }
            }

            // With no condition the lambda is x => true, so every row is kept.
            return Expression.Lambda<Func<TEntity, bool>>(body ?? Expression.Constant(true), x);
        }

        /// <summary>
        /// A value-type default counts as empty, so 0, false, Guid.Empty or an enum's zero value
        /// never filter. A list is empty when each element is empty, such as [null, " "].
        /// </summary>
        private static bool IsEmpty(object value) => value switch
        {
            null => true,
            string s => string.IsNullOrWhiteSpace(s),
            IEnumerable e => !e.Cast<object>().Any(o => !IsEmpty(o)),
            _ => value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()))
        };

        /// <summary>
        /// x.A.B... or null when the entity holds no such stored member.
        /// </summary>
        private static Expression Member(Expression x, string path)
        {
            Expression current = x;
            foreach (var name in path.Split('.'))
            {
                // The lookup is case-sensitive, and one missing or NotMapped step drops the whole
                // chain.
                var prop = current.Type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (prop is null || prop.GetCustomAttribute<NotMappedAttribute>() is not null)
                    return null;
                current = Expression.Property(current, prop);
            }
            return current;
        }

        private static Expression Condition(Expression member, object value, string name)
        {
            if (value is string text)
            {
                // A text value against a non-string member is converted first, so "3" becomes 3
                // for an int member.
                if (member.Type != typeof(string))
                    return Expression.Equal(member, Parameter(ConvertTo(text, member.Type, name), member.Type));
                // Outside Search, strings must be exactly equal.
                if (name != Search)
                    return Expression.Equal(member, Parameter(text, typeof(string)));

                // Both sides are lowered: the member's ToLower goes into the query, while the text
                // is trimmed and lowered here, so "  Abc " looks for "abc".
                var contains = Expression.Call(
                    Expression.Call(member, nameof(string.ToLower), Type.EmptyTypes),
                    nameof(string.Contains), Type.EmptyTypes,
                    Parameter(text.Trim().ToLower(), typeof(string)));
                // The null test comes first so that ToLower is never called on a null member.
                return Expression.AndAlso(Expression.NotEqual(member, Expression.Constant(null, typeof(string))), contains);
            }

            if (value is IEnumerable values)
            {
                // Empty elements are dropped before conversion, so they never reach ConvertTo.
                var given = values.Cast<object>().Where(v => !IsEmpty(v)).ToList();
                var elementType = ElementType(member.Type);

                // A list member (e.g. Resources): any of its values is among the given ones.
                if (elementType is not null)
                {
                    // A collection member, for example a Resources request mapped to Resource,
                    // gives x.Resource != null && x.Resource.Any(r => list.Contains(r)).
                    var list = Parameter(TypedList(given, elementType, name), typeof(List<>).MakeGenericType(elementType));
                    var r = Expression.Parameter(elementType, "r");
                    var inList = Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { elementType }, list, r);
                    return Expression.AndAlso(
                        Expression.NotEqual(member, Expression.Constant(null, member.Type)),
                        Expression.Call(typeof(Enumerable), nameof(Enumerable.Any), new[] { elementType }, member,
                            Expression.Lambda(inList, r)));
                }

                // A scalar member gives list.Contains(x.Member). For example, ["open", "Closed"]
                // against an enum member becomes a list of the two parsed enum values.
                var wanted = Parameter(TypedList(given, member.Type, name), typeof(List<>).MakeGenericType(member.Type));
                return Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { member.Type }, wanted, member);
            }

            return Expression.Equal(member, Parameter(ConvertTo(value, member.Type, name), member.Type));
        }

        private static Type ElementType(Type type)
        {
            // String implements IEnumerable<char> but must stay a scalar.
            if (type == typeof(string)) return null;
            // Append(type) covers a member declared as IEnumerable<T> itself, which its own
            // GetInterfaces does not list.
            return type.IsArray
                ? type.GetElementType()
                : type.GetInterfaces().Append(type)
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    ?.GetGenericArguments()[0];
        }

        private static object TypedList(IEnumerable<object> values, Type type, string name)
        {
            // The list is typed by the target type so that the generic Contains calls above bind
            // to it.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var v in values)
                list.Add(ConvertTo(v, type, name));
            return list;
        }

        /// <summary>
        /// The given value as the entity member's type; an enum is read by name or number,
        /// ignoring case, and an unknown one is refused.
        /// </summary>
        private static object ConvertTo(object value, Type type, string name)
        {
            // A nullable member converts to its underlying type.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
            {
                // IsDefined refuses a number outside the enum's values: "99" parses but is
                // rejected.
                if (Enum.TryParse(target, value.ToString(), true, out var parsed) && Enum.IsDefined(target, parsed))
                    return parsed;
                throw new ApplicationEx($"Valeur inconnue pour {name} : '{value}'.");
            }
            try
            {
                // For example, "12" becomes 12L for a long member; a failed conversion reports the
                // request member's name.
                return Convert.ChangeType(value, target);
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
            {
                throw new ApplicationEx($"Valeur invalide pour {name} : '{value}'.");
            }
        }

        /// <summary>
        /// The value as a captured variable, so that the query sends it as a parameter.
        /// </summary>
        private static Expression Parameter(object value, Type type)
        {
            // Holder is made with the member's type so that the field expression has exactly that
            // type, as Expression.Equal and Contains need.
            var holder = Activator.CreateInstance(typeof(Holder<>).MakeGenericType(type), value);
            return Expression.Field(Expression.Constant(holder), nameof(Holder<object>.Value));
        }

        private sealed class Holder<T>
        {
            public readonly T Value;
            public Holder(T value) => Value = value;
        }
    }
}
