// Stand-in for the SimpleMvvmToolkit library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace SimpleMvvmToolkit
{
    /// <summary>
    /// Base of the models: raises PropertyChanged for a property named by a lambda.
    /// </summary>
    public abstract class ModelBase<TModel> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the name of the member that the lambda's body reads, whether
        /// it is read from the parameter (m => m.Name) or from this (m => Name).
        /// </summary>
        protected void NotifyPropertyChanged<TResult>(Expression<Func<TModel, TResult>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            string name = ((MemberExpression)body).Member.Name;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
