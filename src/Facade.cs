/*
 * Single shared entry point for the accounting logic. The three report methods each deserialize an
 * incoming XML document into a generated type, open their own SOLDEVOEntities context, read or
 * change customers and orders, save, and return a report. Orders move through OrderStateEnum
 * values: validated or failed in IsStandingValid, Shipped in OrderShipped and Invoiced in
 * SendInvoice. The standing check counts orders from Shipped up to PaymentRecieved as outstanding
 * credit. NotifyCustomerChanged goes the other way and publishes a customer as XML to an ActiveMQ
 * queue. No context or connection outlives a call.
 */
namespace BusinessLogic
{
    using System;
    using System.Linq;
    using System.IO;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using Apache.NMS;
    using Apache.NMS.ActiveMQ;
    using Apache.NMS.Util;
    using BusinessLogic.Dto;

    public class Facade
    {
        /// <summary>
        /// Created lazily on the first read of Instance and kept for the life of the process.
        /// </summary>
        static Facade INSTANCE;
        static object LOCK = new object();

        public static Facade Instance
        {
            get
            {
                // Locking around the null check stops two threads that read Instance at the same
                // time from each building a Facade.
                lock(LOCK)
                {
                    if(INSTANCE == null)
                        INSTANCE = new Facade();
                }
                return INSTANCE;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain a Facade.
        /// </summary>
        private Facade()
        {
        }

        public int GetNextOrderNumber()
        {
            using(var entities = new SOLDEVOEntities())
            {
                // Asks the database sequence OrderNumber for its next value. FirstOrDefault gives
                // 0 if no row comes back.
                return entities.Database.SqlQuery<int>("SELECT NEXT VALUE FOR OrderNumber").FirstOrDefault(); 
            }
        }

        /// <summary>
        /// Checks a customer's credit for an incoming order. Unknown or unapproved customers return
        /// early with nothing saved. Otherwise the order and its lines are stored with a state of
        /// StandingValidated or StandingValidationFailed.
        /// </summary>
        public StandingReport IsStandingValid(XDocument orderDocument)
        {
            StandingReport report = new StandingReport();
            
            // Deserialize the order document and pick out customer, details and orderlines
            XmlSerializer serializer = new XmlSerializer(typeof(OrderType));
            // OrderDetails and Orderlines are read without null checks, so the document must
            // contain both.
            OrderType orderType = (OrderType)serializer.Deserialize(orderDocument.CreateReader());
            CustomerOrderType customer = orderType.Customer;
            OrderDetailsType order = orderType.OrderDetails;
            OrderLineType[] orderlines = orderType.OrderDetails.Orderlines;

            // Get the customer info
            report.CustomerId = customer.CustomerId;

            using(var entities = new SOLDEVOEntities())
            {
                // Look up the customer from the database
                var cust = entities.Customers.FirstOrDefault(c => c.TelefonNr == customer.CustomerId);
                // Check if customer even exists in the database
                if (cust == null)
                {
                    report.BadStandingReason = "Invalid customer";
                    report.IsStandingValid = false;
                    return report;
                }
                // Check if the customer is approved for buying on credit
                if(cust.Approved == false)
                {
                    report.BadStandingReason = "Customer not approved";
                    report.IsStandingValid = false;
                    return report;
                }

                // Calculate the total for the customer and all their current orders
                decimal outstandingTotal = cust.Orders.Where(oo => oo.OrderStateId >= (int)OrderStateEnum.Shipped && oo.OrderStateId < (int)OrderStateEnum.PaymentRecieved).Sum(oo => oo.Total);

                // Create the order, where the payment is being made
                Order thisRequest = new Order { KundeNr = customer.CustomerId, 
                                                Oprettet = DateTime.Now,
                                                Total = order.Total,
                                                OrdreId = order.OrdreId,
                                                LeveringAtt = order.LeveringAtt, 
                                                LeveringNavn = order.LeveringNavn, 
                                                LeveringGade = order.LeveringGade, 
                                                LeveringPostNr = order.LeveringPostNr, 
                                                LeveringBy = order.LeveringBy, 
                                                OrderStateId = (int)OrderStateEnum.StandingValidationFailed
                                               };
                
                // Add the order to the customers order list
                cust.Orders.Add(thisRequest);

                // Add the orderlines to the order's orderlines
                foreach(OrderLineType oltype in orderlines)
                {
                        // Each line copies its description, quantity, item id and unit price from
                        // the document.
                        OrderLine ol = new OrderLine
                        {VareBeskrivelse = oltype.VareBeskrivelse, Antal = oltype.Antal, VareId = oltype.VareId, Enhedspris = oltype.Enhedspris};
                        thisRequest.OrderLines.Add(ol);
                }

                // Calculate the total of the new order
                 decimal orderTotal = thisRequest.OrderLines.Sum(ol => ((decimal)ol.Antal) * ol.Enhedspris);
                 // The document's own total is replaced by the sum of Antal × Enhedspris over the
                 // lines, with the double Antal cast to decimal. An order with no lines totals 0.
                 thisRequest.Total = orderTotal;

                // Check if adding the new order would exceed the credit limit
                decimal remainingCredit = (cust.CreditLimit - outstandingTotal - orderTotal);

                // If we are credit worthy
                if(remainingCredit >= 0)
                {
                    thisRequest.OrderStateId = (int)OrderStateEnum.StandingValidated;
                    report.IsStandingValid = true;
                }
                else
                {
                    // The order is saved in this state too, so a failed credit check still leaves
                    // a record of the request.
                    thisRequest.OrderStateId = (int)OrderStateEnum.StandingValidationFailed;
                    report.IsStandingValid = false;
                    report.BadStandingReason = "Credit limit exceeded";
                }

                // Saves the new order and its lines together. The early returns above skip this,
                // so requests for unknown or unapproved customers store nothing.
                entities.SaveChanges();
            }

            return report;
        }


        /// <summary>
        /// Upserts a customer by TelefonNr. An existing row gets the new name, email and address.
        /// An unknown id creates a customer with Approved false and CreditLimit 0, which
        /// IsStandingValid rejects until those are changed.
        /// </summary>
        public CustomerUpdateReport UpdateCustomer(XDocument customerDocument)
        {
            CustomerUpdateReport report = new CustomerUpdateReport();
            report.IsSuccesfull = true;

            XmlSerializer serializer = new XmlSerializer(typeof(CustomerType));
            CustomerType ct = (CustomerType)serializer.Deserialize(customerDocument.CreateReader());

            using (var entities = new SOLDEVOEntities())
            {
                var cust = entities.Customers.FirstOrDefault(
                    c => c.TelefonNr == ct.CustomerId 
                    );

                    if(cust != null)
                    {
                        // We do not change approved or CreditLimit
                        cust.Navn = ct.Navn;
                        cust.Email = ct.Email;
                        cust.Gade = ct.Gade;
                        cust.PostNr = ct.PostNr;
                        cust.By = ct.By;
                    }
                    else
                    {
                        // Oprettet is taken from the document only on creation. An existing
                        // customer keeps its stored value.
                        cust = new Customer
                        {
                            TelefonNr = ct.CustomerId,
                            Navn = ct.Navn,
                            Email = ct.Email,
                            Gade = ct.Gade,
                            PostNr = ct.PostNr,
                            By = ct.By,
                            Approved = false,
                            CreditLimit = 0,
                            Oprettet = ct.Oprettet
                        };
                        entities.Customers.Add(cust);
                    }


                entities.SaveChanges();
            }

            return report;
        }

        /// <summary>
        /// Marks the order named in the document as Shipped, which puts its Total into the
        /// outstanding sum that IsStandingValid checks. An unknown OrdreId yields a failed report
        /// and no save.
        /// </summary>
        public ShipOrderReport OrderShipped(XDocument doc )
        {

            ShipOrderReport report = new ShipOrderReport();
            report.IsSuccesfull = true;
            
            XmlSerializer serializer = new XmlSerializer(typeof(OrderType));
            OrderType orderType = (OrderType)serializer.Deserialize(doc.CreateReader());

            using (var entities = new SOLDEVOEntities())
            {
                // fetch the order from DB
                var order = entities.Orders.FirstOrDefault(oo => oo.OrdreId == orderType.OrderDetails.OrdreId);

                if(order != null)
                {
                    order.OrderStateId = (int)OrderStateEnum.Shipped;
                    
                    entities.SaveChanges();
                }
                else
                {
                    report.IsSuccesfull = false;
                    report.ErrorReason = "Invalid OrderId";
                    report.OrderId = orderType.OrderDetails.OrdreId;
                }
            }

            return report;
        }


        public void SendInvoice(int orderId)
        {
            using(var entities = new SOLDEVOEntities())
            {
                Order order = entities.Orders.FirstOrDefault(oo => oo.OrdreId == orderId);
                // An unknown order id changes nothing, and the caller gets no indication.
                if( order != null)
                {
                    order.OrderStateId = (int)OrderStateEnum.Invoiced;
                    entities.SaveChanges();
                }
            }

        }

        /// <summary>
        /// Serializes the customer as CustomerType XML and sends it as one text message to the
        /// ACCOUNTING.CUSTOMER queue. The connection, session and producer are opened per call and
        /// disposed afterwards.
        /// </summary>
        internal void NotifyCustomerChanged(CustomerChangedEventArgs e)
        {
            var customerType = ModelToDto.FillCustomerType(e.Customer);

            var xmlstring = new StringWriter();
            XmlSerializer serializer = new XmlSerializer(typeof(CustomerType));
            var ns = new XmlSerializerNamespaces();
            // An empty prefix-to-namespace mapping stops XmlSerializer from adding the xsi and xsd
            // namespace declarations to the root element.
            ns.Add("","");
            serializer.Serialize(xmlstring, customerType, ns);

            ConnectionFactory factory = new ConnectionFactory("tcp://localhost:61616");

            using (IConnection connection = factory.CreateConnection())
            using (ISession session = connection.CreateSession())
            {

                IDestination destination = SessionUtil.GetDestination(session, "queue://ACCOUNTING.CUSTOMER");
                using (IMessageProducer producer = session.CreateProducer(destination))
                {
                    // Persistent delivery asks the broker to keep the message across a broker
                    // restart until it is consumed.
                    producer.DeliveryMode = MsgDeliveryMode.Persistent;
                    ITextMessage message = session.CreateTextMessage(xmlstring.ToString());
                    producer.Send(message);
                }
            }

        }
    }
}
