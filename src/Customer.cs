/*
 * Customer entity, matched by TelefonNr. Facade.IsStandingValid weighs CreditLimit and Approved
 * against the customer's Orders, and UpdateCustomer writes the address fields.
 */
namespace BusinessLogic
{
    using System;
    using System.Collections.Generic;
    
    public class Customer
    {
        public Customer()
        {
            // Starts with an empty set so Facade can add a new order to a fresh customer without a
            // null check.
            this.Orders = new HashSet<Order>();
        }
    
        public int TelefonNr { get; set; }

        public string Navn { get; set; }
        
        public string Gade { get; set; }
        
        public int PostNr { get; set; }
        
        public string By { get; set; }
        
        public System.DateTime Oprettet { get; set; }
        
        public string Email { get; set; }
        
        public decimal CreditLimit { get; set; }
        
        public bool Approved { get; set; }


        public virtual ICollection<Order> Orders { get; set; }
    }
}
