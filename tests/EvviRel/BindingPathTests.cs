using System.Collections.Generic;
using EvviRel.AppBase.HtmlBinding;
using Xunit;

namespace Tests.EvviRel
{
    public class BindingPathTests
    {
        public class Line { public decimal Qty { get; set; } }
        public class Order
        {
            public List<Line> Lines { get; } = new List<Line> { new Line(), new Line() };
            public List<decimal> Prices { get; } = new List<decimal> { 0m, 0m };
        }
        public class Vm { public Order Order { get; set; } = new Order(); }

        // The page writes a value back through a property path of the view model: the path is
        // resolved member by member (index included) and the text is converted to the property type,
        // for a list element to the element type. A form binds without case, in every segment.
        [Fact]
        public void PageValueIsWrittenThroughPropertyPath()
        {
            var vm = new Vm();
            Bind bind = SyntaxResolver.ResolveBindings("Order.Lines[1].Qty", vm);
            Assert.NotNull(bind);
            bind.SetValue("12.5");
            Assert.Equal(12.5m, vm.Order.Lines[1].Qty);
            Assert.Equal(0m, vm.Order.Lines[0].Qty);
            Assert.Equal(12.5m, bind.Value);
            SyntaxResolver.ResolveBindings("Order.Prices[1]", vm).SetValue("7.25");
            Assert.Equal(new[] { 0m, 7.25m }, vm.Order.Prices);
            SyntaxResolver.ResolveBindings("order.lines[0].qty", vm, null, true).SetValue("3");
            Assert.Equal(3m, vm.Order.Lines[0].Qty);
        }
    }
}
