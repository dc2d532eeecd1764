// Script of the StockAdjustmentView page (StockAdjustmentView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (StockAdjustmentViewModel).

// Header title: the material key of the stock being adjusted.
function getTitle() {
    var vm = ko.dataFor(document.body);
    var stock = vm ? ko.unwrap(vm.StockToAdjust) : null;
    var material = stock ? ko.unwrap(stock.MaterialMaster) : null;
    return material ? ko.unwrap(material.MaterialKey) : '';
}
