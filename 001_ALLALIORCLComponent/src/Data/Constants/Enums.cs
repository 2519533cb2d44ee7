/*
 * Value sets for user roles, order statuses and toast levels. Members are numbered from zero in
 * declaration order, so inserting one shifts every later value.
 */
namespace ALLALIO.RCLComponent.Data.Constants;

public enum Roles
{
    Admin,
    Manager,
    CreditApprover,
    Employee,
    Customer,
    BrandAmbassador,
    User
}

public enum OrderStatus
{
    Draft,
    Confirmed,
    OnHold,
    Void,
    Closed,
    [System.ComponentModel.Description("Awaiting Approval")]
    AwaitingApproval
}

public enum ToastLevel
{
    Success,
    Info,
    Warning,
    Error
}
