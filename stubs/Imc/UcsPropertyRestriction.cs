// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product.
using System.Collections.Generic;

namespace Calranex.Imc
{
    /// <summary>
    /// What the controller accepts for a property: a length, a set of values, a pattern or numeric ranges ("min-max").
    /// </summary>
    public class UcsPropertyRestriction
    {
        public int? MinLength { get; set; }

        public int? MaxLength { get; set; }

        public List<string> ValueSet { get; set; }

        public string Pattern { get; set; }

        public List<string> Range { get; set; }
    }
}
