// Shows the message that an ActionMessage control writes into the page and hides it after its
// fade-out time. The control writes "^" + value + "^^" + unique id + "^^" + client id + "^", where
// the value is "^`text:css`^clientId:fadeOutMs:fadeStyle:offsetTop", or empty for no message.
(function () {
    var marker = /\^(\^`([\s\S]*)`\^[^:^]*:(\d+):\w*:(-?\d+))?\^\^[^\^]*\^\^([^\^]*)\^/;

    function show() {
        var walker = document.createTreeWalker(document.body, NodeFilter.SHOW_TEXT, null, false);
        var nodes = [];
        while (walker.nextNode()) {
            if (marker.test(walker.currentNode.nodeValue)) nodes.push(walker.currentNode);
        }
        for (var i = 0; i < nodes.length; i++) {
            var node = nodes[i], m = marker.exec(node.nodeValue);
            var rest = node.nodeValue.split(m[0]);
            var box = document.createElement("div");
            box.id = m[5];
            if (m[1]) {
                var text = m[2], colon = text.lastIndexOf(":");
                box.className = "ActionMessage " + text.substring(colon + 1);
                box.appendChild(document.createTextNode(text.substring(0, colon)));
                box.style.marginTop = m[4] + "px";
                fade(box, parseInt(m[3], 10));
            } else {
                box.style.display = "none";
            }
            var parent = node.parentNode;
            parent.insertBefore(document.createTextNode(rest[0]), node);
            parent.insertBefore(box, node);
            node.nodeValue = rest.slice(1).join(m[0]);
        }
    }

    function fade(box, ms) {
        setTimeout(function () {
            box.className += " ActionMessage-fading";
            setTimeout(function () { box.style.display = "none"; }, 600);
        }, ms);
    }

    if (document.readyState === "loading") document.addEventListener("DOMContentLoaded", show);
    else show();
})();
