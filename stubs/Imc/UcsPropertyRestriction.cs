// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calranex.Imc
{
    /// <summary>
    /// What the controller accepts for a property: a length, a set of values, a pattern or numeric ranges ("min-max").
    /// </summary>
    public class UcsPropertyRestriction
    {
        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public ReadOnlyCollection<string> ValueSet { get; set; }

        public string Pattern { get; set; }

        public ReadOnlyCollection<string> Range { get; set; }
    }

    /// <summary>
    /// A restriction to a set of values.
    /// </summary>
    public class SetRestriction : UcsPropertyRestriction
    {
        public SetRestriction(params string[] values)
        {
            ValueSet = new ReadOnlyCollection<string>(new List<string>(values));
        }
    }

    /// <summary>
    /// The metadata of one property of a managed-object class.
    /// </summary>
    public class PropertyMeta
    {
        public PropertyMeta(UcsPropertyRestriction restriction)
        {
            Restriction = restriction;
        }

        public UcsPropertyRestriction Restriction { get; private set; }

        /// <summary>A property that takes one of the given values.</summary>
        public static PropertyMeta Set(params string[] values)
        {
            return new PropertyMeta(new SetRestriction(values));
        }

        /// <summary>A numeric property within the given ranges ("min-max").</summary>
        public static PropertyMeta Ranges(params string[] ranges)
        {
            return new PropertyMeta(new UcsPropertyRestriction { Range = new ReadOnlyCollection<string>(new List<string>(ranges)) });
        }
    }

    /// <summary>
    /// The metadata of a managed-object class: its relative name.
    /// </summary>
    public class ClassMeta
    {
        public ClassMeta(string rn)
        {
            Rn = rn;
        }

        public string Rn { get; private set; }
    }
}
