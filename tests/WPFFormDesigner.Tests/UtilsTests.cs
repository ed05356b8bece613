/*
 * Checks two shared helpers. GetSortedEnumNames must return an enum's names in alphabetical order
 * and throw for a type that is not an enum. ObservableDictionary must keep pairs in the order they
 * were added, reject a duplicate key and raise one Add event per insert, then a Reset on Clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using WPFFormDesigner.CommonUtils;
using WPFFormDesigner.WPFControlUtils;
using Xunit;

namespace WPFFormDesigner.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Members are declared out of alphabetical order, so a sorted result can be told apart
        /// from declaration order.
        /// </summary>
        private enum Sample
        {
            Gamma,
            Alpha,
            Beta
        }

        [Fact]
        public void GetSortedEnumNames_SortsTheNames_AndRejectsATypeThatIsNoEnum()
        {
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, typeof(Sample).GetSortedEnumNames());
            Assert.Throws<ArgumentException>(() => typeof(string).GetSortedEnumNames());
        }

        [Fact]
        public void ObservableDictionary_ListsPairsInTheOrderAdded_AndReportsAddAndClear()
        {
            ObservableDictionary<string, int> dictionary = new ObservableDictionary<string, int>();
            List<NotifyCollectionChangedAction> actions = new List<NotifyCollectionChangedAction>();
            dictionary.CollectionChanged += (sender, e) => actions.Add(e.Action);

            dictionary.Add("TextBox", 2);
            dictionary.Add("Button", 1);
            Assert.Equal(new[] { "TextBox", "Button" }, dictionary.Select(x => x.Key));
            // The rejected duplicate must raise no event, because the final check expects exactly
            // two Add entries before Reset.
            Assert.Throws<ArgumentException>(() => dictionary.Add("Button", 3));

            dictionary.Clear();
            Assert.Empty(dictionary);
            // Clear reports one Reset rather than a Remove for each pair.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Reset }, actions);
        }
    }
}
