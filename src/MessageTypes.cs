/*
 * Plain data carriers with no behaviour. An order message nests a customer reference and order
 * details, and the details hold a delivery address and an array of lines; a customer message
 * carries name, contact and address data. The XML documents built in the tests use these property
 * names as their element names.
 */
namespace BusinessLogic
{
    using System;

    /// <summary>
    /// Order message read by IsStandingValid and OrderShipped.
    /// </summary>
    public class OrderType
    {
        public CustomerOrderType Customer { get; set; }

        public OrderDetailsType OrderDetails { get; set; }
    }

    public class CustomerOrderType
    {
        public int CustomerId { get; set; }
    }

    public class OrderDetailsType
    {
        public int OrdreId { get; set; }

        /// <summary>
        /// The tests send 1 here, yet they find the stored total equal to the sum of the lines, so
        /// this stated value is not what gets stored.
        /// </summary>
        public decimal Total { get; set; }

        public string LeveringAtt { get; set; }

        public string LeveringNavn { get; set; }

        public string LeveringGade { get; set; }

        public int LeveringPostNr { get; set; }

        public string LeveringBy { get; set; }

        public OrderLineType[] Orderlines { get; set; }
    }

    public class OrderLineType
    {
        public string VareId { get; set; }

        public string VareBeskrivelse { get; set; }

        public double Antal { get; set; }

        public decimal Enhedspris { get; set; }
    }

    /// <summary>
    /// Customer message read by UpdateCustomer and sent to ACCOUNTING.CUSTOMER.
    /// </summary>
    public class CustomerType
    {
        public int CustomerId { get; set; }

        public string Navn { get; set; }

        public string Email { get; set; }

        public string Gade { get; set; }

        public int PostNr { get; set; }

        public string By { get; set; }

        public DateTime Oprettet { get; set; }
    }
}
