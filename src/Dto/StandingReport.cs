/*
 * Data contract returned by Facade.IsStandingValid. BadStandingReason is set only when
 * IsStandingValid is false, and it names the check that failed.
 */
namespace BusinessLogic.Dto
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace="http://soldevo.com/Accounting")]
    public class StandingReport
    {
        [DataMember]
        public int CustomerId { get; set; }

        [DataMember]
        public bool IsStandingValid { get; set; }

        [DataMember]
        public String BadStandingReason { get; set; }
    }
}
