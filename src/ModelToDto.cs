/*
 * Copies a Customer entity into the serializable CustomerType, with TelefonNr becoming CustomerId.
 * CreditLimit, Approved and Orders are left out.
 */
namespace BusinessLogic
{
    class ModelToDto
    {
        public static CustomerType FillCustomerType(Customer c)
        {
            CustomerType ct = new CustomerType
                {
                    By = c.By,
                    CustomerId = c.TelefonNr,
                    Email = c.Email,
                    Gade = c.Gade, 
                    Navn = c.Navn, 
                    Oprettet = c.Oprettet, 
                    PostNr = c.PostNr
                };

            return ct;
        }
    }
}
