using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LanlaRo
{
    public class Nameof<T>
    {
        /// <summary>
        /// This method will find a property using the method passed as a funciton.
        /// 
        /// For example:
        /// 
        /// nameof<MyType>.Property(x => x.Name);
        /// 
        /// will return that member expression "Name" as a string.
        /// 
        /// It only supports access to simple properties and does not support indexers (array access)
        /// nor sub-properties. If you need those, then use Chained Property.
        /// </summary>
        /// <typeparam name="TProp">The type of the property that the expression is using.</typeparam>
        /// <param name="expression">The expression that will point to the property.</param>
        /// <returns>A string representation of the property name.</returns>
        public static string Property<TProp>(Expression<System.Func<T, TProp>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body == null)
            {
                throw new System.ArgumentException("'expression' should be a member expression");
            }
            return body.Member.Name;
        }

        /// <summary>
        /// This method will find a chained property using the method passed as a funciton.
        /// 
        /// For example:
        /// 
        /// nameof<MyType>.Property(x => x.Name.Length);
        /// 
        /// will return that member expression "Name.Length" as a string.
        /// 
        /// It supports access to sub-properties but does not support method calls like ToUpper tec. 
        /// 
        /// </summary>
        /// <typeparam name="TProp">The type of the property that the expression is using.</typeparam>
        /// <param name="expression">The expression that will point to the property.</param>
        /// <returns>A string representation of the property name.</returns>
        public static string ChainedProperty<TProp>(Expression<System.Func<T, TProp>> expression)
        {
            return GetExpressionText(expression);
        }

        /// <summary>
        /// Walks from the outermost member toward the parameter, pushing each name, so the stack
        /// reads back in source order. For x =&gt; x.Name.Length the stack holds "", ".Name",
        /// ".Length" from the top, which gives ".Name.Length" and then "Name.Length".
        /// </summary>
        private static string GetExpressionText<TProp>(Expression<System.Func<T, TProp>> expression)
        {
            var result = new Stack<string>();
            var currentExpression = expression.Body;
            while (currentExpression != null)
            {
                if (currentExpression.NodeType == ExpressionType.Call)
                {
                    throw new System.NotSupportedException("This method does not support method calls");
                }
                if (currentExpression.NodeType == ExpressionType.ArrayIndex)
                {
                    throw new System.NotSupportedException("Dist method does not support indexers");
                }
                else if (currentExpression.NodeType == ExpressionType.MemberAccess)
                {
                    var memberExpression = (MemberExpression)currentExpression;
                    result.Push("." + memberExpression.Member.Name);
                    currentExpression = memberExpression.Expression;
                }
                else if (currentExpression.NodeType == ExpressionType.Parameter)
                {
                    result.Push(string.Empty);
                    currentExpression = null;
                }
                else
                {  // an expression type not support, break out and hope that the downstream
                   // object can handle it. 
                    break;
                }
            }

            // when the first element is the word "model", we can ignore it.
            if (result.Count > 0
                && string.Equals(result.Peek(), ".model", System.StringComparison.OrdinalIgnoreCase))
            {
                // The top is the empty marker whenever the walk reached the parameter, so ".model"
                // is removed only when the walk stopped earlier.
                result.Pop();
            }

            // Aggregate throws on an empty sequence, hence the guard. Enumeration runs from top to
            // bottom, and TrimStart drops the leading dot.
            return result.Count > 0
                ? result.Aggregate((left, right) => left + right).TrimStart('.')
                : string.Empty;
        }
    }
}
