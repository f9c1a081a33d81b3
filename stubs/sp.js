// Stand-in for SharePoint's page script: SP.SOD.executeFunc and a modal dialog that shows options.url in a frame.
var SP = {
  SOD: { executeFunc: function (file, typeName, fn) { if (fn) fn(); } },
  UI: {
    $create_DialogOptions: function () { return {}; },
    ModalDialog: {
      showModalDialog: function (options) {
        var box = document.createElement('div');
        box.id = 'SPDialog';
        box.style.cssText = 'position:fixed;left:0;top:0;right:0;bottom:0;z-index:999;background:rgba(0,0,0,.4)';
        box.innerHTML = '<div style="margin:40px auto;width:80%;background:white;padding:8px"><b></b>' +
          '<a href="javascript:void(0)" style="float:right">Close</a><iframe style="width:100%;height:70vh;border:0"></iframe></div>';
        box.querySelector('b').textContent = options.title || '';
        box.querySelector('iframe').src = options.url;
        box.querySelector('a').onclick = function () {
          document.body.removeChild(box);
          if (options.dialogReturnValueCallback) options.dialogReturnValueCallback(0, null);
        };
        document.body.appendChild(box);
      },
      RefreshPage: function (dialogResult) { if (dialogResult == 1) location.reload(); }
    }
  }
};
