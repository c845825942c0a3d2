/* Admin panel: the "$" helper object (element lookup, requests, form fields, message box).
   _Adm.js adds the panel's own calls ($.Run, $.Dte, ...) to it. */
var $ = {
    // 取得元素
    id: function (s) { return document.getElementById(s); },

    // 异步请求: body null means GET, otherwise a urlencoded POST; cb gets the reply text
    Ajax: function (url, body, cb) {
        var x = new XMLHttpRequest();
        x.open(body == null ? 'GET' : 'POST', url, true);
        if (body != null) { x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded; charset=utf-8'); }
        x.onreadystatechange = function () {
            if (x.readyState == 4 && cb) { cb(x.responseText); }
        };
        x.send(body);
    },
    Get: function (url, cb) { $.Ajax(url, null, cb); },
    Post: function (url, body, cb) { $.Ajax(url, body, cb); },

    // 编码一组字段: {name: value} -> "name=value&..."
    Query: function (o) {
        var a = [];
        for (var k in o) { a.push(encodeURIComponent(k) + '=' + encodeURIComponent(o[k] == null ? '' : o[k])); }
        return a.join('&');
    },

    // 表单字段: every named field of the form (unchecked boxes left out, buttons left out);
    // map renames fields whose name the server reads differently
    Fields: function (f, map) {
        var o = {}, e, n;
        for (var i = 0; i < f.elements.length; i++) {
            e = f.elements[i];
            if (!e.name || e.disabled || /^(submit|button|reset|file)$/.test(e.type)) { continue; }
            if ((e.type == 'checkbox' || e.type == 'radio') && !e.checked) { continue; }
            n = (map && map[e.name]) ? map[e.name] : e.name;
            o[n] = e.value;
        }
        return o;
    },

    // 显示文字
    Text: function (s, t) { var e = $.id(s); if (e) { e.innerHTML = t; } },

    // 样式类
    Show: function (s) { var e = $.id(s); if (e) { e.className = e.className.replace(/(^|\s)hide(\s|$)/g, ' ').replace(/^\s+|\s+$/g, ''); } },
    Hide: function (s) { var e = $.id(s); if (e && !/(^|\s)hide(\s|$)/.test(e.className)) { e.className = (e.className + ' hide').replace(/^\s+/, ''); } },

    // 消息框
    Box: function (html) {
        $.BoxHide();
        var b = document.createElement('div');
        b.id = 'mBox';
        b.innerHTML = '<div id="mBoxIn">' + html + '</div>';
        document.body.appendChild(b);
    },
    BoxHide: function () { var b = $.id('mBox'); if (b) { b.parentNode.removeChild(b); } }
};
