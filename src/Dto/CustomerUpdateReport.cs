/*
 * Data contract returned by Facade.UpdateCustomer, reporting for one customer whether the update
 * succeeded and, if not, why.
 */
namespace BusinessLogic.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://soldevo.com/Accounting")]
    public class CustomerUpdateReport
    {
        [DataMember]
        public int CustomerId { get; set; }

        [DataMember]
        public bool IsSuccesfull { get; set; }

        [DataMember]
        public String ErrorReason { get; set; }
    }
}
