/*
 * Merchant transaction kinds and error codes. Ok is zero, and the other codes name which check
 * failed, from a missing item to an incorrect price.
 */
namespace Quavolia.SotA.Operations
{
  public enum MerchantTransactionType
  {
    Refund,
    Purchase,
  }
  public enum MerchantErrorCode
  {
    Ok,
    InternalServerError,
    OperationInvalid,
    CouldNotFindPlayerItemToRefund,
    CouldNotFindMerchantItemToPurchase,
    InsufficientPlayerQuantity,
    InsufficientMerchantQuantity,
    NotEnoughGold,
    BagNotFound,
    PriceIncorrect,
  }

}
