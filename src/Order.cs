/*
 * Order entity holding delivery fields, a total, lines and payments. Facade finds orders by
 * OrdreId, which IsStandingValid takes from the incoming document, and moves OrderStateId through
 * OrderStateEnum values.
 */
namespace BusinessLogic
{
    using System;
    using System.Collections.Generic;
    
    public class Order
    {
        public Order()
        {
            // Starts empty so IsStandingValid can add lines to a new order directly.
            this.OrderLines = new HashSet<OrderLine>();
            this.Payments = new HashSet<Payment>();
        }

        public int OrdreId { get; set; }

        public int KundeNr { get; set; }

        public int OrderStateId { get; set; }

        public string LeveringAtt { get; set; }

        public string LeveringNavn { get; set; }

        public string LeveringGade { get; set; }

        public int LeveringPostNr { get; set; }

        public string LeveringBy { get; set; }

        public DateTime Oprettet { get; set; }

        /// <summary>
        /// IsStandingValid overwrites this with the sum of the order's lines.
        /// </summary>
        public decimal Total { get; set; }
        
        public virtual Customer Customer { get; set; }

        public virtual OrderState OrderState { get; set; }

        public virtual ICollection<OrderLine> OrderLines { get; set; }

        public virtual ICollection<Payment> Payments { get; set; }
    }
}
