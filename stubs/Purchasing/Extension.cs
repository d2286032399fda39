// Stands in for Unity IAP's UnityEngine.Purchasing.Extension namespace: the base of the store
// extensions IExtensionProvider.GetExtension hands out.
namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension
    {
    }
}
