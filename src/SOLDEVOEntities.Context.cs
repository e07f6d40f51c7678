/*
 * Entity Framework context whose SaveChanges reports each added or modified Customer before
 * writing to the database. It reports through the shared Facade instance and then through the
 * CustomerChanged event. It skips this reporting when the calling method is named UpdateCustomer.
 */
namespace BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    public delegate void CustomerChangedEventHandler(object sender, CustomerChangedEventArgs e);

    public class SOLDEVOEntities : DbContext
    {
        public event CustomerChangedEventHandler CustomerChanged;

        public override int SaveChanges()
        {
            int result;
            // Frame 1 is the direct caller of SaveChanges. The check matches the method name only,
            // so a method called UpdateCustomer in any class skips the notifications.
            var pointOfCall = new System.Diagnostics.StackFrame(1).GetMethod().Name;
            if (pointOfCall.Equals("UpdateCustomer"))
            {
                result = base.SaveChanges();
            }

            else
            {

                // The query runs lazily while the loop iterates.
                IEnumerable<DbEntityEntry> customerEntries = ChangeTracker.Entries().Where(e =>
                (e.State == EntityState.Added
                       || e.State == EntityState.Modified) && e.Entity != null && e.Entity is Customer);

                foreach (DbEntityEntry customerEntry in customerEntries)
                {
                    Customer customer = customerEntry.Entity as Customer;
                    switch (customerEntry.State)
                    {
                        case EntityState.Added:
                        case EntityState.Modified:
                            OnCustomerChanged(new CustomerChangedEventArgs(customer, customerEntry.State));
                            break;
                    }
                }

                // Notifications have already fired at this point, so they are raised even when
                // this save throws.
                result = base.SaveChanges();
            }
            return result;

        }

        protected virtual void OnCustomerChanged(CustomerChangedEventArgs e)
        {
            // The facade is notified before any event subscribers.
            Facade.Instance.NotifyCustomerChanged(e);

            if (CustomerChanged != null)
            {
                CustomerChanged(this, e);
            }
        }



        public SOLDEVOEntities()
            : base("name=SOLDEVOEntities")
        {
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here keeps Code First from building the model, which must come from the
            // named connection's mapping.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Customer> Customers { get; set; }
        public DbSet<Item> Items { get; set; }
        public DbSet<Order> Orders { get; set; }
        public DbSet<OrderLine> OrderLines { get; set; }
        public DbSet<OrderState> OrderStates { get; set; }
        public DbSet<Payment> Payments { get; set; }
    }
}
