/*
 * Raises and listens for INotifyPropertyChanged events, taking the property from a lambda such as
 * () => this.Name instead of a string. Both methods dig the MemberExpression out of the lambda
 * body. When a value-type property is boxed to object, C# wraps it in a Convert node, which they
 * first unwrap.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace BelnoRo.Logic.Helpers
{
	public static class NotificationExtensions
	{
		public static void Notify(this PropertyChangedEventHandler eventHandler, Expression<Func<object>> property)
		{
			if (eventHandler == null) { return; }

			LambdaExpression lambda = property;

			MemberExpression memberExpression;
			if (lambda.Body is UnaryExpression)
			{
				UnaryExpression UnaryExpression = lambda.Body as UnaryExpression;
				memberExpression = UnaryExpression.Operand as MemberExpression;
			}
			else
			{
				memberExpression = lambda.Body as MemberExpression;
			}

			ConstantExpression constantExpression;
			// The sender is the constant the member is read from, which is the captured instance
			// for a lambda like () => this.Name.
			if (memberExpression.Expression is UnaryExpression)
			{
				UnaryExpression UnaryExpression = memberExpression.Expression as UnaryExpression;
				constantExpression = UnaryExpression.Operand as ConstantExpression;
			}
			else
			{
				constantExpression = memberExpression.Expression as ConstantExpression;
			}

			PropertyInfo propertyInfo = memberExpression.Member as PropertyInfo;

			// Each subscriber is called separately with that instance as sender and the property
			// name, for example "Name".
			foreach (Delegate del in eventHandler.GetInvocationList())
				del.DynamicInvoke(constantExpression.Value, new PropertyChangedEventArgs(propertyInfo.Name));
		}

		public static void SubscribeToChange<T>(this T objectThatNotifies, Expression<Func<object>> property, PropertyChangedHandler<T> handler) where T : INotifyPropertyChanged
		{
			objectThatNotifies.PropertyChanged += (s, e) =>
			{
				LambdaExpression lambda = property;

				MemberExpression memberExpression;
				if (lambda.Body is UnaryExpression)
				{
					UnaryExpression UnaryExpression = lambda.Body as UnaryExpression;
					memberExpression = UnaryExpression.Operand as MemberExpression;
				}
				else
				{
					memberExpression = lambda.Body as MemberExpression;
				}

				PropertyInfo propertyInfo = memberExpression.Member as PropertyInfo;

				// A null property name means all properties changed, so the handler runs for it as
				// well as for an exact name match.
				if (e.PropertyName == null || e.PropertyName.Equals(propertyInfo.Name))
				{
					handler(objectThatNotifies);
				}
			};
		}

		public delegate void PropertyChangedHandler<in T>(T sender);
	}
}
