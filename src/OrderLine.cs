/*
 * One line of an order. Antal is a double and Enhedspris a decimal, so IsStandingValid casts Antal
 * to decimal when it totals Antal × Enhedspris.
 */
namespace BusinessLogic
{
    using System;
    
    public class OrderLine
    {
        public int Id { get; set; }
        
        public int OrdreId { get; set; }
        
        public string VareId { get; set; }
        
        public string VareBeskrivelse { get; set; }
        
        public decimal Enhedspris { get; set; }
        
        public double Antal { get; set; }
        
        public Nullable<double> Total { get; set; }
        
        public virtual Item Item { get; set; }

        public virtual Order Order { get; set; }
    }
}
