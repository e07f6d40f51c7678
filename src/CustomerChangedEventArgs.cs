/*
 * Carries a changed customer and its EntityState to listeners. Both are fixed at construction, and
 * Facade.NotifyCustomerChanged reads only Customer, turning it into XML for a queue.
 */
namespace BusinessLogic
{
    using System;
    using System.Data;
    using System.Data.Entity;

    public class CustomerChangedEventArgs : EventArgs
    {
        private Customer customer;
        private EntityState state;

        public Customer Customer
        {
            get
            {
                return this.customer;
            }
        }

        public EntityState State
        {
            get
            {
                return this.state;
            }
        }

        public CustomerChangedEventArgs(Customer customer, EntityState state)
        {
            this.customer = customer;
            this.state = state;
        }
    }
}
