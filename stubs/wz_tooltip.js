// Stand-in for the wz_tooltip library: Tip(text, NAME, value, ...) shows a box beside the mouse, UnTip() hides it.
var TITLE = 'TITLE', BGCOLOR = 'BGCOLOR', FONTCOLOR = 'FONTCOLOR', FONTSIZE = 'FONTSIZE', FONTFACE = 'FONTFACE', BORDERCOLOR = 'BORDERCOLOR';
var tipBox = null, tipX = 0, tipY = 0;
document.addEventListener('mousemove', function (e) {
  tipX = e.pageX; tipY = e.pageY;
  if (tipBox) { tipBox.style.left = (tipX + 12) + 'px'; tipBox.style.top = (tipY + 12) + 'px'; }
});
function Tip(text) {
  var o = {};
  for (var i = 1; i + 1 < arguments.length; i += 2) o[arguments[i]] = arguments[i + 1];
  UnTip();
  tipBox = document.createElement('div');
  tipBox.className = 'AETip';
  tipBox.style.cssText = 'position:absolute;z-index:1000;padding:4px;left:' + (tipX + 12) + 'px;top:' + (tipY + 12) + 'px;background:' + o.BGCOLOR +
    ';color:' + o.FONTCOLOR + ';font-size:' + o.FONTSIZE + ';font-family:' + o.FONTFACE + ';border:1px solid ' + o.BORDERCOLOR;
  tipBox.innerHTML = '<b>' + (o.TITLE || '') + '</b><br>' + text;
  document.body.appendChild(tipBox);
}
function UnTip() {
  if (tipBox) document.body.removeChild(tipBox);
  tipBox = null;
}
