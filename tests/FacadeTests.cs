/*
 * Exercises the jobs end to end: each test builds XML messages with CustomerDocument and
 * OrderDocument, runs them through the facade, then reads rows back through fresh SOLDEVOEntities
 * contexts to check states, totals and credit fields. Customers are never approved through the
 * facade; Approve sets Approved and CreditLimit on a context and keeps the last CustomerChanged
 * event raised during SaveChanges. The queue test reads ACCOUNTING.CUSTOMER over a raw STOMP
 * socket, so it needs the broker on localhost:61616.
 */
namespace Tests
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Xml.Linq;
    using BusinessLogic;
    using Xunit;

    /// <summary>
    /// The jobs through Facade.Instance against the services that stubs/services.sh starts. Ids come from
    /// the OrderNumber sequence, so each run has new customers and orders.
    /// </summary>
    public class FacadeTests
    {
        private Facade facade = Facade.Instance;

        [Fact]
        public void GetNextOrderNumberRises()
        {
            int first = this.facade.GetNextOrderNumber();
            // Only a strict rise is asserted, not a step of one, so numbers taken by other callers
            // in between do not break the test.
            Assert.True(this.facade.GetNextOrderNumber() > first);
        }

        [Fact]
        public void OrderWithinLimitIsRecordedAsValidated()
        {
            int orderId = this.NewId();
            var report = this.facade.IsStandingValid(OrderDocument(this.NewCustomer(100), orderId, 10));

            Assert.True(report.IsStandingValid);
            Order order = StoredOrder(orderId);
            // With antal 10 the lines are 10 × 2.50 + 2 × 1.25 = 27.50, so the stored total is
            // expected to come from the lines and not from the document's Total of 1.
            Assert.Equal(15, order.OrderStateId);
            Assert.Equal(2, order.OrderLines.Count);
            Assert.Equal(27.5m, order.Total);
        }

        [Fact]
        public void ShippedAndInvoicedOrdersCountAgainstTheLimit()
        {
            int customerId = this.NewCustomer(100), shipped = this.NewId(), invoiced = this.NewId(), refused = this.NewId();
            this.facade.IsStandingValid(OrderDocument(customerId, shipped, 23));
            // The lines in this message (antal 0) would total 2.50; the refusal below only follows
            // if the order keeps the 60.00 recorded when it was validated.
            this.facade.OrderShipped(OrderDocument(customerId, shipped, 0));
            this.facade.IsStandingValid(OrderDocument(customerId, invoiced, 11));
            this.facade.SendInvoice(invoiced);

            // Limit 100: the shipped order is 23 × 2.50 + 2.50 = 60, the invoiced one 11 × 2.50 +
            // 2.50 = 30, and this one adds 5 × 2.50 + 2.50 = 15, giving 105, which is over the
            // limit.
            var report = this.facade.IsStandingValid(OrderDocument(customerId, refused, 5));

            Assert.False(report.IsStandingValid);
            Assert.Equal("Credit limit exceeded", report.BadStandingReason);
            // A refused order is still stored, with state 1.
            Assert.Equal(1, StoredOrder(refused).OrderStateId);
        }

        [Fact]
        public void UnknownAndUnapprovedCustomersAreRefused()
        {
            int unknown = this.NewId(), unapproved = this.NewId();
            // UpdateCustomer alone leaves the customer unapproved, which gives the second refusal
            // reason.
            this.facade.UpdateCustomer(CustomerDocument(unapproved, "Ole"));

            // The unknown id serves as both customer and order id; it was only drawn from the
            // sequence and never sent as a customer.
            Assert.Equal("Invalid customer", this.facade.IsStandingValid(OrderDocument(unknown, unknown, 1)).BadStandingReason);
            Assert.Equal("Customer not approved", this.facade.IsStandingValid(OrderDocument(unapproved, unapproved, 1)).BadStandingReason);
        }

        [Fact]
        public void UpdateCustomerCreatesUnapprovedAndKeepsCreditOnUpdate()
        {
            int customerId = this.NewId();
            this.facade.UpdateCustomer(CustomerDocument(customerId, "Ole"));
            Customer created = StoredCustomer(customerId);
            Approve(customerId, 500);
            XDocument changed = CustomerDocument(customerId, "Karen");
            // The second message carries a different Oprettet, and the test expects the first
            // value to be kept.
            changed.Root.Element("Oprettet").Value = "2030-05-06T07:08:09";
            this.facade.UpdateCustomer(changed);

            Customer updated = StoredCustomer(customerId);
            Assert.False(created.Approved);
            Assert.Equal(0, created.CreditLimit);
            Assert.Equal("Karen@example.dk", updated.Email);
            Assert.True(updated.Approved);
            // Approval and credit set through the context are expected to survive a later
            // UpdateCustomer.
            Assert.Equal(500, updated.CreditLimit);
            Assert.Equal(created.Oprettet, updated.Oprettet);
        }

        [Fact]
        public void OrderShippedSetsShippedOrReportsTheUnknownId()
        {
            int customerId = this.NewCustomer(100), orderId = this.NewId(), unknown = this.NewId();
            this.facade.IsStandingValid(OrderDocument(customerId, orderId, 1));
            this.facade.OrderShipped(OrderDocument(customerId, orderId, 1));
            // This order id was never validated, so no row exists, and the report is expected to
            // echo the id back.
            var report = this.facade.OrderShipped(OrderDocument(customerId, unknown, 1));

            Assert.Equal(20, StoredOrder(orderId).OrderStateId);
            Assert.False(report.IsSuccesfull);
            Assert.Equal("Invalid OrderId", report.ErrorReason);
            Assert.Equal(unknown, report.OrderId);
        }

        [Fact]
        public void SendInvoiceSetsInvoiced()
        {
            int orderId = this.NewId();
            this.facade.IsStandingValid(OrderDocument(this.NewCustomer(100), orderId, 1));
            this.facade.SendInvoice(orderId);
            Assert.Equal(25, StoredOrder(orderId).OrderStateId);
        }

        [Fact]
        public void SavedCustomerIsSentToTheQueueButNotFromUpdateCustomer()
        {
            int importedId = this.NewId(), changedId = this.NewId();
            this.facade.UpdateCustomer(CustomerDocument(importedId, "Bo"));
            // A second message for the same id takes the update path; neither message for this
            // customer should reach the queue.
            this.facade.UpdateCustomer(CustomerDocument(importedId, "Bent"));
            XDocument changed = CustomerDocument(changedId, "Ida");
            this.facade.UpdateCustomer(changed);

            // The saved change is expected to report EntityState.Modified and to put on the queue
            // the customer document exactly as UpdateCustomer received it, not the credit data.
            CustomerChangedEventArgs reported = Approve(changedId, 100);

            Assert.Equal(changedId, reported.Customer.TelefonNr);
            Assert.Equal(EntityState.Modified, reported.State);
            List<XElement> messages = ReadQueueUntil(changedId);
            Assert.True(XNode.DeepEquals(changed.Root, messages.Last()));
            // Earlier messages in the list may come from other runs, so only this run's imported
            // id is checked.
            Assert.DoesNotContain(messages, m => (int)m.Element("CustomerId") == importedId);
        }

        private int NewId()
        {
            return this.facade.GetNextOrderNumber();
        }

        private int NewCustomer(decimal creditLimit)
        {
            int customerId = this.NewId();
            this.facade.UpdateCustomer(CustomerDocument(customerId, "Kunde"));
            Approve(customerId, creditLimit);
            return customerId;
        }

        private static XDocument CustomerDocument(int customerId, string navn)
        {
            return XDocument.Parse(string.Format("<CustomerType><CustomerId>{0}</CustomerId><Navn>{1}</Navn><Email>{1}@example.dk</Email>"
                + "<Gade>Vej 1</Gade><PostNr>8000</PostNr><By>Aarhus</By><Oprettet>2026-01-02T03:04:05</Oprettet></CustomerType>", customerId, navn));
        }

        /// <summary>
        /// Two lines worth 2.50 * antal + 2.50; the stated Total is wrong on purpose.
        /// </summary>
        private static XDocument OrderDocument(int customerId, int orderId, int antal)
        {
            string line = "<OrderLineType><VareId>{0}</VareId><Antal>{1}</Antal><Enhedspris>{2}</Enhedspris></OrderLineType>";
            return XDocument.Parse(string.Format("<OrderType><Customer><CustomerId>{0}</CustomerId></Customer><OrderDetails><OrdreId>{1}</OrdreId>"
                + "<Total>1</Total><Orderlines>{2}{3}</Orderlines></OrderDetails></OrderType>",
                customerId, orderId, string.Format(line, 1001, antal, "2.50"), string.Format(line, 1002, 2, "1.25")));
        }

        private static CustomerChangedEventArgs Approve(int customerId, decimal creditLimit)
        {
            CustomerChangedEventArgs reported = null;
            using (var entities = new SOLDEVOEntities())
            {
                Customer customer = entities.Customers.First(c => c.TelefonNr == customerId);
                customer.Approved = true;
                customer.CreditLimit = creditLimit;
                // The handler is added before SaveChanges; if no event is raised, null is
                // returned.
                entities.CustomerChanged += (sender, e) => reported = e;
                entities.SaveChanges();
            }
            return reported;
        }

        private static Customer StoredCustomer(int customerId)
        {
            using (var entities = new SOLDEVOEntities())
            {
                return entities.Customers.First(c => c.TelefonNr == customerId);
            }
        }

        private static Order StoredOrder(int orderId)
        {
            using (var entities = new SOLDEVOEntities())
            {
                Order order = entities.Orders.First(o => o.OrdreId == orderId);
                // Forces the lines to load while the context is still open; touching them after
                // the using block would need the disposed context.
                order.OrderLines.ToList();
                return order;
            }
        }

        /// <summary>
        /// Takes messages off ACCOUNTING.CUSTOMER over STOMP up to the first one for the customer.
        /// </summary>
        private static List<XElement> ReadQueueUntil(int customerId)
        {
            var messages = new List<XElement>();
            // With a 10 second receive timeout, a read fails with an IOException instead of
            // waiting for ever when no matching message comes.
            using (var client = new TcpClient("localhost", 61616) { ReceiveTimeout = 10000 })
            {
                // Both frames go out in one write without waiting for CONNECTED; that answer is
                // skipped below because it does not start with MESSAGE.
                byte[] frames = Encoding.UTF8.GetBytes("CONNECT\naccept-version:1.2\nhost:localhost\n\n\0SUBSCRIBE\nid:0\ndestination:/queue/ACCOUNTING.CUSTOMER\n\n\0");
                client.GetStream().Write(frames, 0, frames.Length);
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                var frame = new StringBuilder();
                for (int c = reader.Read(); c >= 0; c = reader.Read())
                {
                    if (c != 0)
                    {
                        frame.Append((char)c);
                        continue;
                    }
                    // Frames are split at NUL bytes; newlines the broker may send between frames
                    // are trimmed before the command is checked.
                    string text = frame.ToString().TrimStart('\n');
                    frame.Clear();
                    if (text.StartsWith("MESSAGE\n"))
                    {
                        // The body starts after the blank line that ends the headers.
                        messages.Add(XElement.Parse(text.Substring(text.IndexOf("\n\n") + 2)));
                        if ((int)messages.Last().Element("CustomerId") == customerId)
                        {
                            return messages;
                        }
                    }
                }
            }
            // Reached only when the stream ends before a message for the customer arrives.
            throw new IOException("The broker closed the connection");
        }
    }
}
