// The page's bridge to its screen's provider (Core.Html.BenchWebView): the page tells the app
// nativeDdx.push(token, type, json), the provider's method of that name taking the JSON argument;
// the app's messages wait as "token:type:json" in nativeDdx.pull(token), which the app has the page
// empty with ddx.pullFromNative(). A message runs the page's handler of its type (ddx.handlers, or
// a page function of that name); Replace fills each element named by its argument's fields.
var ddx = {
    token: document.body.getAttribute("data-instance"),
    handlers: {
        Replace: function (parts) {
            for (var id in parts) {
                var element = document.getElementById(id);
                if (element)
                    element.innerHTML = parts[id];
            }
        }
    },
    push: function (type, arg) {
        nativeDdx.push(ddx.token, type, arg === undefined ? null : JSON.stringify(arg));
    },
    pullFromNative: function () {
        var message;
        while ((message = nativeDdx.pull(ddx.token)) != null) {
            var first = message.indexOf(":"), second = message.indexOf(":", first + 1);
            var type = message.substring(first + 1, second), json = message.substring(second + 1);
            var handler = ddx.handlers[type] || window[type];
            if (handler)
                handler(json ? JSON.parse(json) : null);
        }
    }
};

// A tap on an item (an element with a data-type) is its kind's selection: class "myBadge" with
// data-type 3 calls MyBadgeSelected(3).
document.addEventListener("click", function (e) {
    for (var element = e.target; element && element.getAttribute; element = element.parentNode) {
        var type = element.getAttribute("data-type");
        if (type != null) {
            var kind = element.className.split(" ")[0];
            ddx.push(kind.charAt(0).toUpperCase() + kind.substring(1) + "Selected", Number(type));
            return;
        }
    }
});

// Laid out: the app's waiting messages are taken, and the provider told.
window.addEventListener("load", function () {
    ddx.pullFromNative();
    ddx.push("PostLayout");
});
