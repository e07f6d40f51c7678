/*
 * Lookup row for order states. Order.OrderStateId holds its Id, and Facade sets that Id from
 * OrderStateEnum casts.
 */
namespace BusinessLogic
{
    using System.Collections.Generic;
    
    public class OrderState
    {
        public OrderState()
        {
            this.Orders = new HashSet<Order>();
        }
    
        public int Id { get; set; }

        public string Description { get; set; }
        
        public virtual ICollection<Order> Orders { get; set; }
    }
}
