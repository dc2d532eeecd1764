// The page's side of the Android web view bridge, injected by BaseWebViewClient at every page start.
// The host posts a "WebReady" core message that hands over one port of a message channel; plugin calls
// (callPlugin, used by the plugin proxies) go out on that port as interop requests
// {id, serviceName, methodName, arguments} and come back as {id, result: {status, value, reason}}.
// A function among the arguments is sent as a callback reference; the host calls it back with a "cb"
// core message {msgId, cbId, args} posted to the window.
(function () {
  if (window.callPlugin) return;
  var port = null, nextId = 1, nextCb = 1, queued = [], pending = {}, callbacks = {};

  function send(request) {
    if (port) port.postMessage(JSON.stringify(request)); else queued.push(request);
  }

  function onCoreMessage(data) {
    var message = typeof data === "string" ? JSON.parse(data) : data;
    if (message && message.commandType === "cb") {
      var cb = callbacks[message.command.cbId];
      if (cb) cb.apply(null, message.command.args || []);
    }
    return message;
  }

  window.addEventListener("message", function (e) {
    var message = onCoreMessage(e.data);
    if (message && message.commandType === "WebReady" && e.ports && e.ports.length) {
      port = e.ports[0];
      port.onmessage = function (answer) {
        var response = JSON.parse(answer.data);
        var call = pending[response.id];
        if (!call) return;
        delete pending[response.id];
        if (response.result.status === "success") call.resolve(response.result.value);
        else call.reject(new Error(response.result.reason));
      };
      queued.splice(0).forEach(send);
    }
  });

  window.injectable = function (name) { return { injectable: name }; };

  window.callPlugin = function (serviceName, methodName) {
    var args = Array.prototype.slice.call(arguments, 2).map(function (a) {
      if (typeof a !== "function") return a;
      var cbId = nextCb++;
      callbacks[cbId] = a;
      return { "$type": "JsCallback", "CbId": cbId };
    });
    var id = nextId++;
    return new Promise(function (resolve, reject) {
      pending[id] = { resolve: resolve, reject: reject };
      send({ id: id, serviceName: serviceName, methodName: methodName, arguments: args });
    });
  };
})();
