using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Almeto.Mvvm
{
    /// <summary>Builds PropertyBridges from expressions.</summary>
    public static class PropertyBridgeFactory
    {
        /// <summary>
        /// Sets the target property (e.g. () => Player.MinimumInstant) to the value expression each
        /// time source raises a change of a source property that the value expression reads, and
        /// once now when applyNow is true.
        /// </summary>
        public static PropertyBridge CreatePropertyBridge<T>(INotifyPropertyChanged source,
            Expression<Func<T>> target, Expression<Func<T>> value, bool applyNow)
        {
            var apply = Expression.Lambda<Action>(Expression.Assign(target.Body, value.Body)).Compile();

            var finder = new SourcePropertyFinder(source);
            finder.Visit(value.Body);

            var bridge = new PropertyBridge(source, finder.Names, apply);
            if (applyNow)
                apply();
            return bridge;
        }

        /// <summary>Collects the names of the members read on the source object itself.</summary>
        private sealed class SourcePropertyFinder : ExpressionVisitor
        {
            private readonly object _source;

            public SourcePropertyFinder(object source)
            {
                _source = source;
                Names = new HashSet<string>();
            }

            public HashSet<string> Names { get; private set; }

            protected override Expression VisitMember(MemberExpression node)
            {
                if (node.Expression != null && node.Expression.Type.IsInstanceOfType(_source)
                    && ReferenceEquals(Evaluate(node.Expression), _source))
                {
                    Names.Add(node.Member.Name);
                }
                return base.VisitMember(node);
            }

            private static object Evaluate(Expression expression)
            {
                return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
            }
        }
    }
}
