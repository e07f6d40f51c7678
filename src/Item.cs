/*
 * Catalogue item keyed by VareId, with a unit price. IsStandingValid copies price and description
 * onto each order line directly.
 */
namespace BusinessLogic
{
    using System.Collections.Generic;
    
    public class Item
    {
        public Item()
        {
            this.OrderLines = new HashSet<OrderLine>();
        }
    
        public string VareId { get; set; }

        public string Beskrivelse { get; set; }

        public decimal Enhedspris { get; set; }
        
        public virtual ICollection<OrderLine> OrderLines { get; set; }
    }
}
