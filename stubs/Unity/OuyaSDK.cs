// Stand-in for the OUYA billing SDK (OuyaSDK): no store here. Listeners are kept per kind. Products come from its catalogue (empty until a
// test fills it), and a purchase is answered unpaid unless a test's own call sets answer to "paid".
using System.Collections.Generic;
using System.Linq;

public static class OuyaSDK {
    public interface IMenuButtonUpListener { void OuyaMenuButtonUp(); }
    public interface IMenuAppearingListener { void OuyaMenuAppearing(); }
    public interface IPauseListener { void OuyaOnPause(); }
    public interface IResumeListener { void OuyaOnResume(); }
    public interface IPurchaseListener {
        void OuyaPurchaseOnSuccess(Product product);
        void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
        void OuyaPurchaseOnCancel();
    }
    public interface IGetProductsListener {
        void OuyaGetProductsOnSuccess(List<Product> products);
        void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
        void OuyaGetProductsOnCancel();
    }

    public class Purchasable {
        internal readonly string productId;
        public Purchasable(string productId) => this.productId = productId;
    }

    public class Product {
        readonly string identifier;
        readonly int priceInCents;
        public Product(string identifier, int priceInCents) { this.identifier = identifier; this.priceInCents = priceInCents; }
        public string getIdentifier() => identifier;
        public int getPriceInCents() => priceInCents;
    }

    /// <summary>Product id to price in cents.</summary>
    public static readonly Dictionary<string, int> catalogue = new();
    /// <summary>null: products from the catalogue, purchases unpaid; else "failure", "cancel" or "paid".</summary>
    public static string answer;
    /// <summary>The product ids asked for by requestProductList.</summary>
    public static readonly List<string> asked = new();
    static readonly List<(System.Type kind, object listener)> listeners = new();
    static void Add<T>(T listener) => listeners.Add((typeof(T), listener));
    static void Remove<T>(T listener) => listeners.Remove((typeof(T), listener));
    static List<T> Of<T>() => listeners.Where(l => l.kind == typeof(T)).Select(l => (T)l.listener).ToList();

    internal static void Reset() { listeners.Clear(); catalogue.Clear(); asked.Clear(); answer = null; }

    public static void registerPurchaseListener(IPurchaseListener listener) => Add(listener);
    public static void registerGetProductsListener(IGetProductsListener listener) => Add(listener);
    public static void registerMenuButtonUpListener(IMenuButtonUpListener listener) => Add(listener);
    public static void registerMenuAppearingListener(IMenuAppearingListener listener) => Add(listener);
    public static void registerPauseListener(IPauseListener listener) => Add(listener);
    public static void registerResumeListener(IResumeListener listener) => Add(listener);
    public static void unregisterPurchaseListener(IPurchaseListener listener) => Remove(listener);
    public static void unregisterGetProductsListener(IGetProductsListener listener) => Remove(listener);
    public static void unregisterMenuButtonUpListener(IMenuButtonUpListener listener) => Remove(listener);
    public static void unregisterMenuAppearingListener(IMenuAppearingListener listener) => Remove(listener);
    public static void unregisterPauseListener(IPauseListener listener) => Remove(listener);
    public static void unregisterResumeListener(IResumeListener listener) => Remove(listener);

    /// <summary>
    /// Always true here. In the OUYA SDK this reports whether its in-app purchase setup has
    /// finished.
    /// </summary>
    public static bool isIAPInitComplete() => true;

    /// <summary>
    /// Listeners are answered before this returns, not later from the store. Ids missing from the
    /// catalogue are dropped from the success list.
    /// </summary>
    public static void requestProductList(List<Purchasable> purchasables) {
        asked.AddRange(purchasables.Select(p => p.productId));
        foreach (var l in Of<IGetProductsListener>()) {
            if (answer == "failure") l.OuyaGetProductsOnFailure(1, "The store answered failure");
            else if (answer == "cancel") l.OuyaGetProductsOnCancel();
            else l.OuyaGetProductsOnSuccess(purchasables.Where(p => catalogue.ContainsKey(p.productId))
                .Select(p => new Product(p.productId, catalogue[p.productId])).ToList());
        }
    }

    /// <summary>
    /// Only the answer "paid" together with a catalogue price succeeds. Any other answer except
    /// "cancel", or an id with no price, reports failure with code 1.
    /// </summary>
    public static void requestPurchase(Purchasable purchasable) {
        foreach (var l in Of<IPurchaseListener>()) {
            if (answer == "cancel") l.OuyaPurchaseOnCancel();
            else if (answer == "paid" && catalogue.TryGetValue(purchasable.productId, out var price))
                l.OuyaPurchaseOnSuccess(new Product(purchasable.productId, price));
            else l.OuyaPurchaseOnFailure(1, "Not paid");
        }
    }
}
