using System;
using System.Runtime.Serialization;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;

namespace TorriDor.Modules.DigitalOrdering
{
    /// <summary>
    /// One cart line: a position and how many of it.
    /// </summary>
    [DataContract]
    public class DOCartPosition
    {
        public DOCartPosition(DOPosition position, int count)
        {
            Position = position;
            Count = count;
            AddTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
        }

        [DataMember] public DOPosition Position { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public long AddTimestamp { get; set; }

        public int Id => Position.Id;

        public decimal GetTotalPrice()
        {
            return Position.Price * Count;
        }
    }

    [KnownType(typeof(DOMenuPosition))]
    [KnownType(typeof(DOGiftPosition))]
    public abstract class DOPosition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal Tax { get; set; }
    }

    /// <summary>
    /// A menu item, priced in money. Tax 0 means the zone's rate.
    /// </summary>
    public class DOMenuPosition : DOPosition
    {
    }

    /// <summary>
    /// A gift, priced in points; a discount gift takes money off the order.
    /// </summary>
    public class DOGiftPosition : DOPosition
    {
        public Discount Discount { get; set; }

        public bool IsDiscount()
        {
            return Discount != null;
        }

        public Discount GetDiscount()
        {
            return Discount;
        }
    }

    /// <summary>
    /// A fixed amount off the subtotal; a taxed discount also lowers the taxed sum.
    /// </summary>
    public class Discount
    {
        public decimal Value { get; set; }
        public bool Taxed { get; set; }

        public decimal CalculateDiscountForAmount(decimal amount)
        {
            return Math.Min(Value, amount);
        }
    }

    public class DOPaidOrder
    {
        public const string StatusCreated = "Created";

        public int OrderId { get; set; }
        public string Status { get; set; }
        public string PosId { get; set; }
        public string SuccessMessage { get; set; }
    }

    public class DOPaymentModel : BasePaymentModel
    {
        public DOPaymentModel(decimal amount) : base(amount)
        {
        }
    }
}
