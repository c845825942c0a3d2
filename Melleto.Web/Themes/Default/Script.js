/* Default theme page script. Served as a static file, so it is not parsed as a template.
 * SitePath and PubLAN come from Service.ashx?act=GetJSA, which the header loads first. */

function SiteRoot() {
    return (typeof SitePath === 'string') ? SitePath : '/';
}

function AjaxSend(method, url, body, done) {
    var xhr = new XMLHttpRequest();
    xhr.open(method, url, true);
    if (body !== null) {
        xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded; charset=UTF-8');
    }
    xhr.onreadystatechange = function () {
        if (xhr.readyState !== 4) return;
        done(xhr.status === 200 ? xhr.responseText : 'Error:HTTP ' + xhr.status);
    };
    xhr.send(body);
}

/* Access-coded article: the reply is the article HTML, or "Error:" and a message. */
function EnatView(id) {
    var input = document.getElementById('PwdVar_' + id);
    var err = document.getElementById('PwdErr_' + id);
    err.textContent = '';
    AjaxSend('GET', SiteRoot() + 'Service.ashx?act=EnatView&aid=' + id + '&awd=' + encodeURIComponent(input.value), null, function (txt) {
        if (txt.indexOf('Error:') === 0) {
            err.textContent = txt.substring(6);
            return;
        }
        var box = document.getElementById('PwdTxt_' + id);
        box.innerHTML = txt;
        box.style.display = 'block';
        document.getElementById('PwdForm_' + id).style.display = 'none';
    });
}

/* One page of an article's comments: the list and the pager, split by a marker. A reply
 * without the marker is a plain message. */
function CommList(id, page) {
    var body = document.getElementById('CommentBody');
    var pager = document.getElementById('CommentPager');
    if (!body) return;
    AjaxSend('GET', SiteRoot() + 'Service.ashx?act=CommList&var=' + id + '&idx=' + page, null, function (txt) {
        var mark = '<!-- COMMENTPGSPLITHR -->';
        var at = txt.indexOf(mark);
        if (at < 0) {
            body.innerHTML = '';
            var p = document.createElement('p');
            p.className = 'empty';
            p.textContent = txt.indexOf('Error:') === 0 ? txt.substring(6) : txt;
            body.appendChild(p);
            if (pager) pager.innerHTML = '';
        } else {
            body.innerHTML = txt.substring(0, at);
            if (pager) pager.innerHTML = txt.substring(at + mark.length);
        }
        var top = document.getElementById('Comments');
        if (top && top.scrollIntoView) top.scrollIntoView();
    });
}

/* Posts the comment form; the reply is "Error:" and a message, or the new comment's HTML. */
function CommPost(form) {
    var msg = document.getElementById('CommentMsg');
    var btn = document.getElementById('CommentSubmit');
    var names = ['ncParent', 'ncUsername', 'ncUsermail', 'ncUsersite', 'ncContent'];
    var parts = [];
    for (var i = 0; i < names.length; i++) {
        var el = form.elements[names[i]];
        if (el) parts.push(names[i] + '=' + encodeURIComponent(el.value));
    }
    msg.textContent = (typeof PubLAN === 'object') ? PubLAN.mcPostComment : '...';
    btn.disabled = true;
    AjaxSend('POST', SiteRoot() + 'Service.ashx?act=CommPost', parts.join('&'), function (txt) {
        btn.disabled = false;
        if (txt.indexOf('Error:') === 0) {
            msg.textContent = txt.substring(6);
            return;
        }
        if (txt.replace(/\s+/g, '') === '') {
            msg.textContent = '\u8bc4\u8bba\u63d0\u4ea4\u5931\u8d25\uff0c\u8bf7\u7a0d\u540e\u518d\u8bd5\u3002';
            return;
        }
        var none = document.getElementById('CommentNone');
        if (none) none.parentNode.removeChild(none);
        var body = document.getElementById('CommentBody');
        var holder = document.createElement('div');
        holder.innerHTML = txt;
        while (holder.firstChild) body.appendChild(holder.firstChild);
        form.elements['ncContent'].value = '';
        msg.textContent = '\u8bc4\u8bba\u5df2\u53d1\u8868\u3002';
    });
    return false;
}

/* Reply link: puts "[id@name] " into the comment box; FunUBB turns it into a cite link. */
function CommReply(link) {
    var text = document.getElementById('ncContent');
    if (!text) return true;
    text.value += '[' + link.getAttribute('data-id') + '@' + link.getAttribute('data-cite') + '] ';
    text.focus();
    return true;
}

/* Shows one comment (act=CommView) in a floating box next to the link that asked for it. */
function CommView(id, link) {
    var box = document.getElementById('CommView');
    if (!box) {
        box = document.createElement('div');
        box.id = 'CommView';
        document.body.appendChild(box);
    }
    var r = link.getBoundingClientRect();
    box.style.left = (r.left + window.pageXOffset) + 'px';
    box.style.top = (r.bottom + window.pageYOffset + 4) + 'px';
    box.style.display = 'block';
    box.innerHTML = '...';
    AjaxSend('GET', SiteRoot() + 'Service.ashx?act=CommView&cid=' + id, null, function (txt) {
        box.innerHTML = '<a class="close" href="javascript:void(0);" onclick="this.parentNode.style.display=\'none\';">[x]</a>' + txt;
    });
}

/* A cite link jumps to the quoted comment when it is on this page, otherwise the comment is
 * fetched with CommView. */
document.addEventListener('click', function (e) {
    var a = e.target;
    while (a && a.nodeName !== 'A') a = a.parentNode;
    if (!a || !/(^|\s)cite(\s|$)/.test(a.className)) return;
    var id = (a.getAttribute('href') || '').replace(/^.*#CommentAnchor_/, '');
    if (document.getElementById('CommentAnchor_' + id)) return;
    e.preventDefault();
    CommView(id, a);
});

document.addEventListener('mouseover', function (e) {
    var a = e.target;
    if (a && a.nodeName === 'A' && /(^|\s)cite(\s|$)/.test(a.className) && !a.title && typeof PubLAN === 'object') {
        a.title = PubLAN.mvClickViewAll;
    }
});

/* The quick-search button is written with an empty value; show its title as the caption. */
document.addEventListener('DOMContentLoaded', function () {
    var btn = document.getElementById('QuickSearchBtn');
    if (btn && !btn.value) btn.value = btn.title;
});
