/* Admin panel: loads the acts of Control.ashx into #sidebar / #content and runs the
   $.Run(module, op, ...) calls the server's HTML emits. The module number is the menu index.
   Replies of checked acts start with "1" (logged in) or "0" (session gone, back to the login);
   modules with a status of their own add a second "1"/"0". */
$.Url = 'Control.ashx?act=';

// 登录检查: strips the "1" prefix, or shows the login ("0") or the server's error page
$.Ack = function (r) {
    var c = r.charAt(0);
    if (c == '1') { return r.substr(1); }
    if (c == '0') { $.Login(); } else { $.Box(r + '<p><a href="javascript:$.BoxHide();">关闭</a></p>'); }
    return null;
};

// 载入模块页面
$.View = function (act, q) {
    $.Get($.Url + act + (q || ''), function (r) {
        r = $.Ack(r);
        if (r != null) { $.id('content').innerHTML = r; }
    });
};

// 状态回复: "1"/"0" + message after the login prefix; cb(ok, text)
$.Stat = function (r, cb) {
    r = $.Ack(r);
    if (r != null) { cb(r.charAt(0) == '1', r.substr(1)); }
};

// 导航与登录
$.Navbar = function () {
    $.Get($.Url + 'Navbar', function (r) {
        if (r == '') { $.Login(); return; }
        $.id('sidebar').innerHTML = r;
        $.Run(0);
    });
};
$.Login = function () {
    $.BoxHide();
    $.id('sidebar').innerHTML = '';
    $.Get($.Url + 'Autent', function (r) { $.id('content').innerHTML = r; });
};
$.Code = function () {
    var p = $.id('vaPict');
    if (p) { p.src = 'Service.ashx?act=Valicode&t=' + new Date().getTime(); }
};

// 当前菜单
$.Cur = function (m) {
    var a = $.id('sidebar').getElementsByTagName('a');
    for (var i = 0; i < a.length; i++) { a[i].className = (a[i].id == 'itm_' + (m < 10 ? '0' : '') + m) ? 'cur' : ''; }
};

$.Run = function (m, o, a, b, c) {
    var e;
    if (o == null && m != 13) { $.Cur(m); }
    switch (m) {
    case 0: // 管理首页
        if (o == null) { $.View('Idxman'); break; }
        $.Get($.Url + 'Othset&exe=' + o + '&idx=' + a, function (r) {
            if ($.Ack(r) != null) { $.Text(o == 1 ? 'caInfo' : 'stInfo', '操作完成'); }
        });
        break;
    case 1: // 日志发表
        $.View('Artnew');
        break;
    case 2: // 日志管理
        if (o == null || o == 0) { $.View('Arttab', '&cat=' + (a || 0) + '&see=' + encodeURIComponent(b || '') + '&idx=' + (c || 1)); }
        else if (o == 5) { $.View('Arttab', '&cat=0&see=' + encodeURIComponent($.id('amaSearch').value)); }
        else if (o == 1) { $.View('Artmod', '&idx=' + a); }
        else if (o == 2 && confirm('确定要删除这篇日志吗？')) {
            $.Get($.Url + 'Artdel&var=' + a, function (r) {
                $.Stat(r, function (ok) {
                    if (ok) { e = $.id('lstArt_' + a); if (e) { e.parentNode.removeChild(e); } } else { alert('删除失败'); }
                });
            });
        }
        break;
    case 3: // 分类管理
        if (o == null) { $.View('Cattab'); break; }
        $.Rows('cat', 'Cattab', o, a, b, { Name: 'cName', Link: 'cLink' }, 'cID', '删除分类将同时删除其下的全部日志，确定吗？');
        break;
    case 5: // 友情链接
        if (o == null) { $.View('Lnktab'); break; }
        $.Rows('lnk', 'Lnktab', o, a, b, { Name: 'nName', Link: 'nLink', Desc: 'nDesc' }, 'nID', '确定要删除这个链接吗？');
        break;
    case 4: // 评论管理
        if (o == null || o == 0) { $.View('Remtab', $.Rem = '&sid=' + (a || 0) + '&idx=' + (b || 1)); break; }
        if (o == 1 && !confirm('确定要删除这条评论吗？')) { break; }
        $.Get($.Url + 'Remtab&exe=' + o + '&var=' + a, function (r) {
            if ($.Ack(r) == null) { return; }
            if (o == 1) { e = $.id('cv_' + a); if (e) { e.parentNode.removeChild(e); } }
            else { $.View('Remtab', $.Rem || ''); }
        });
        break;
    case 6: // 一般设置
        $.View('Idxset');
        break;
    case 7: // 主题语言
        if (o == null) { $.View('Lanset'); break; }
        $.Get($.Url + 'Lanset&exe=' + (o == 1 ? 'ET' : 'EL') + '&var=' + encodeURIComponent(a), function (r) {
            if ($.Ack(r) != null) { $.View('Lanset'); }
        });
        break;
    case 8: // 垃圾过滤
        $.View('Adsman');
        break;
    case 10: // 数据管理
        $.Data(o, a);
        break;
    case 11: // 邮件服务
        $.View('Mstman');
        break;
    case 12: // 用户管理
        if (o == null) { $.View('Auttab'); break; }
        $.Rows('aut', 'Auttab', o, a, b, { Name: 'uName', Mail: 'uMail', Pass: 'uPass', Grade: 'uGrade' }, 'uID', '确定要删除这个用户吗？');
        break;
    case 13: // 退出登录
        $.Get($.Url + 'Autout', function () { $.Login(); });
        break;
    }
};

// 列表行操作 (Cattab, Lnktab, Auttab): p id prefix, f {suffix: posted name}, k posted id name
//   (p,1,0) open the add row, (p,1,1) add, (p,1,2) close it;
//   (p,2,0,id) open the edit row, (p,2,1,id) save, (p,2,2,id) promote, (p,2,3,id) delete, (p,2,4,id) cancel
$.Rows = function (p, act, o, a, id, f, k, ask) {
    var n = (o == 1) ? 'N' : id, E = p + 'E_' + n, d = {}, s, x, t, v;
    if (o == 1 && a == 0) { $.Hide(p + 'S_N'); $.Show(E); return; }
    if (o == 1 && a == 2) { $.Hide(E); $.Show(p + 'S_N'); return; }
    if (o == 2 && a == 0) { $.Show(E); return; }
    if (o == 2 && a == 4) {
        for (s in f) { x = $.id(E + '_' + s); if (x) { x.value = x.getAttribute('cdata') || ''; } }
        $.Hide(E); $.Text(E + '_Info', ''); return;
    }
    if (a == 1) {
        for (s in f) { x = $.id(E + '_' + s); if (x) { d[f[s]] = x.value; } }
        if (o == 2) { d[k] = id; }
        $.Post($.Url + act + '&exe=' + o, $.Query(d), function (r) {
            $.Stat(r, function (ok, m) {
                if (!ok) { $.Text(E + '_Info', m); return; }
                if (o == 1) {
                    t = document.createElement('table');
                    t.innerHTML = m;
                    $.id(p + 'E_N').parentNode.parentNode.appendChild(t.tBodies[0]);
                    for (s in f) { x = $.id(E + '_' + s); if (x && x.tagName != 'SELECT') { x.value = ''; } }
                    $.Text(E + '_Info', '');
                    $.Hide(E); $.Show(p + 'S_N');
                } else {
                    $.id(p + 'V_' + id).innerHTML = m;
                }
            });
        });
        return;
    }
    if (a == 3 && !confirm(ask)) { return; }
    $.Get($.Url + act + '&exe=' + (a == 2 ? 3 : 4) + '&idx=' + id, function (r) {
        $.Stat(r, function (ok, m) {
            if (!ok) { $.Text(E + '_Info', m); return; }
            v = $.id(p + 'V_' + id);
            if (a == 3) { v.parentNode.removeChild(v); }
            else if (v.previousElementSibling && v.previousElementSibling.tagName == 'TBODY') { v.parentNode.insertBefore(v, v.previousElementSibling); }
        });
    });
};

// 数据管理: 1 compress, 2 backup, 3 restore, 4 delete, 5 download, 6 mail a backup, 7 run SQL, 8 change domain
$.Data = function (o, a) {
    if (o == null) { $.View('Datman'); return; }
    var u = $.Url + 'Datman&exe=';
    switch (o) {
    case 1: $.Get(u + 'ZIP', function (r) { r = $.Ack(r); if (r != null) { $.Text('dbSize', r); } }); break;
    case 2: $.Get(u + 'BAK', function (r) { r = $.Ack(r); if (r != null) { $.Text('dbList', r); } }); break;
    case 3:
        if (!confirm('恢复备份将覆盖当前数据，确定吗？')) { break; }
        $.Get(u + 'RES&dat=' + encodeURIComponent(a), function (r) { r = $.Ack(r); if (r != null) { $.Text('dbList', r); } });
        break;
    case 4:
        if (!confirm('确定要删除这个备份吗？')) { break; }
        $.Get(u + 'DEL&dat=' + encodeURIComponent(a), function (r) { r = $.Ack(r); if (r != null) { $.Text('dbList', r); } });
        break;
    case 5: location.href = $.Url + 'Downbak&dat=' + encodeURIComponent(a); break;
    case 6: $.Get(u + 'SED&dat=' + encodeURIComponent(a), function (r) { $.Stat(r, function (ok, m) { $.Text('mtError', m); }); }); break;
    case 7:
        $.Post(u + 'SQL', $.Query({ doSQL: $.id('seSQL').value.replace(/\r\n/g, '\n') }), function (r) { $.Stat(r, function (ok, m) { $.Text('seMSG', m); }); });
        break;
    case 8:
        $.Post(u + 'DOM', $.Query({ oDOM: $.id('oldDom').value, nDOM: $.id('newDom').value }), function (r) { $.Stat(r, function (ok, m) { $.Text('sdMSG', m); }); });
        break;
    }
};

// 取得当前时间
$.Dte = function () {
    $.Get($.Url + 'Artdte', function (r) { $.id('naPublish').value = r; });
};

// 自动保存: posts the editor's content (its hidden input) to Resnew
$.Save = function () {
    var c = $.id('naContent'), i = $.id('vaSaveID');
    if (!c || !i || c.value == '' || c.value == $.Saved) { return; }
    $.Saved = c.value;
    $.Post($.Url + 'Resnew', $.Query({ idx: i.value, dat: c.value }), function (r) {
        var s = r.split('||');
        if (s.length == 2) { i.value = s[0]; $.Text('vaSaveSH', s[1]); }
    });
};
setInterval($.Save, 60000);

// 标签提示: the tag typed after the last comma, asked from Labtab
$.Tag = function () {
    var t = $.id('naLabels'), w = t.value.split(',').pop().replace(/^\s+|\s+$/g, '');
    if (w == '') { $.Text('vaAuto', ''); return; }
    $.Get($.Url + 'Labtab&dat=' + encodeURIComponent(w), function (r) { $.Text('vaAuto', r); });
};

// 表单提交
$.Submit = function (f) {
    var d;
    switch (f.id) {
    case 'vaForm':
        if ($.id('suName')) { // 登录
            $.Post($.Url + 'Autent', $.Query($.Fields(f)), function (r) {
                if (r == '1') { $.Navbar(); return; }
                $.Text('mtError', r);
                $.id('suCode').value = '';
                $.Code();
            });
            break;
        }
        // 日志发表/修改: the editor keeps naContent (hidden input) in step with its text
        d = $.Fields(f);
        $.Saved = d.naContent;
        $.Post($.Url + ($.id('naArtID') ? 'Artmod' : 'Artnew'), $.Query(d), function (r) {
            r = $.Ack(r);
            if (r != null) { $.Box(r); }
        });
        break;
    case 'seForm':
        $.Post($.Url + 'Idxset', $.Query($.Fields(f)), function (r) { $.Stat(r, function (ok, m) { $.Text('mtError', m); }); });
        break;
    case 'asForm':
        d = $.Fields(f, { aSMTPHost: 'smHost', aSMTPPort: 'smPort', aSMTPSafe: 'smSafe', aSMTPUser: 'smUser', aSMTPPass: 'smPass', aSMTPMail: 'smMail' });
        $.Post($.Url + 'Mstman', $.Query(d), function (r) { $.Stat(r, function (ok, m) { $.Text('mtError', m); }); });
        break;
    case 'amFiForm':
        $.Post($.Url + 'Adsman', $.Query($.Fields(f)), function (r) {
            r = $.Ack(r);
            if (r == '') { $.Box('<p>保存成功</p><p><a href="javascript:$.BoxHide();">关闭</a></p>'); }
            else if (r != null) { $.id('content').innerHTML = r; }
        });
        break;
    }
};

window.onload = function () {
    document.addEventListener('submit', function (e) { e.preventDefault(); $.Submit(e.target); });
    document.addEventListener('click', function (e) {
        var t = e.target, l;
        for (; t && t.nodeType == 1; t = t.parentNode) {
            if (/^itm_\d\d$/.test(t.id)) { $.Run(parseInt(t.id.substr(4), 10)); return; }
            if (t.id == 'vaPict') { $.Code(); return; }
            if (t.id == 'vaSaveDO') { $.Saved = null; $.Save(); return; }
            if (t.tagName == 'LI' && t.parentNode.id == 'vaAuto') {
                l = $.id('naLabels').value.split(',');
                l[l.length - 1] = t.title;
                $.id('naLabels').value = l.join(',');
                $.Text('vaAuto', '');
                return;
            }
        }
    });
    document.addEventListener('input', function (e) { if (e.target.id == 'naLabels') { $.Tag(); } });
    $.Navbar();
};
