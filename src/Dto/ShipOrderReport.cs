/*
 * Data contract returned by Facade.OrderShipped. OrderId and ErrorReason are filled only when the
 * order was not found.
 */
namespace BusinessLogic.Dto
{
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://soldevo.com/Accounting")]
    public class ShipOrderReport
    {
        [DataMember]
        public int OrderId { get; set; }

        [DataMember]
        public bool IsSuccesfull { get; set; }

        [DataMember]
        public string ErrorReason { get; set; }
    }
}
