/*
 * Numbers order states in steps of five from receipt to payment, keeping failed standing
 * validation apart at 1.
 */
using Common;
using System.Data.Entity;
using System.Data.SqlClient;
using static Common.CommonEnums;

namespace BusinessLogic
{
    public enum OrderStateEnum
    {
        StandingValidationFailed = 1,
        OrderReceived = 10,
        StandingValidated = 15,
        Shipped = 20,
        Invoiced = 25,
        PaymentRecieved = 30
    }
}
