namespace Example
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using BusinessLogic;

    /// <summary>
    /// Calls one job of the library as a caller would:
    /// next | customer FILE | order FILE | shipped FILE | invoice ID | approve TELEFONNR LIMIT
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Facade facade = Facade.Instance;
            switch (args[0])
            {
                case "next":
                    Console.WriteLine(facade.GetNextOrderNumber());
                    break;
                case "customer":
                    Print(facade.UpdateCustomer(XDocument.Load(args[1])));
                    break;
                case "order":
                    Print(facade.IsStandingValid(XDocument.Load(args[1])));
                    break;
                case "shipped":
                    Print(facade.OrderShipped(XDocument.Load(args[1])));
                    break;
                case "invoice":
                    facade.SendInvoice(int.Parse(args[1]));
                    break;
                case "approve":
                    // Granting credit is a change made through the context, so the customer is sent on.
                    using (var entities = new SOLDEVOEntities())
                    {
                        int telefonNr = int.Parse(args[1]);
                        Customer customer = entities.Customers.First(c => c.TelefonNr == telefonNr);
                        customer.Approved = true;
                        customer.CreditLimit = decimal.Parse(args[2]);
                        entities.CustomerChanged += (sender, e) => Console.WriteLine("CustomerChanged: {0} {1}", e.Customer.TelefonNr, e.State);
                        entities.SaveChanges();
                    }
                    break;
            }
        }

        private static void Print(object report)
        {
            Console.WriteLine(string.Join(", ", report.GetType().GetProperties().Select(p => p.Name + ": " + p.GetValue(report))));
        }
    }
}
