/*
 * A payment of Amount against one order, linked by OrderId. Facade never creates payments.
 */
namespace BusinessLogic
{
    using System;
    
    public class Payment
    {
        public int Id { get; set; }

        public int OrderId { get; set; }

        public decimal Amount { get; set; }
        
        public DateTime PaymentDate { get; set; }
        
        public virtual Order Order { get; set; }
    }
}
