// Helper functions for expressions, reached as Fn.
Fn = {
    JScriptMode: false
};
