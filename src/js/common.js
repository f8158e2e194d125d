// Client functions that several pages of management/ share.
function SignOff() {
    window.top.location.href = '/Login.aspx';
}
function height() {
    if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
}
function RecordDisplay(msg) {
    alert(msg);
}

// Search-as-you-type: asks Search.ashx for the named search and lists the answers under the box;
// a pick puts the text in the box and the id in the box's *_hidden field.
function showOptions(obj, searchName, evt) {
    var list = document.getElementById(obj.id + '_list');
    if (!list) {
        list = document.createElement('div');
        list.id = obj.id + '_list';
        list.style.position = 'absolute';
        list.style.background = '#fff';
        list.style.border = '1px solid #888';
        obj.parentNode.insertBefore(list, obj.nextSibling);
    }
    if (obj.value.length < 1) { list.innerHTML = ''; return; }
    var req = new XMLHttpRequest();
    req.open('GET', '/Search.ashx?search=' + encodeURIComponent(searchName) + '&q=' + encodeURIComponent(obj.value), true);
    req.onload = function () {
        list.innerHTML = '';
        var lines = req.responseText.split('\n');
        for (var i = 0; i < lines.length; i++) {
            if (lines[i] == '') continue;
            var parts = lines[i].split('|');
            var item = document.createElement('div');
            item.innerHTML = parts[1];
            item.setAttribute('data-id', parts[0]);
            item.style.cursor = 'pointer';
            item.onclick = function () {
                obj.value = this.innerHTML;
                var hidden = document.getElementById(obj.id + '_hidden');
                if (hidden) hidden.value = this.getAttribute('data-id');
                list.innerHTML = '';
            };
            list.appendChild(item);
        }
    };
    req.send();
}
function CallList(obj, searchName, evt) { showOptions(obj, searchName, evt); }
function CallList1(obj, searchName, evt) { showOptions(obj, searchName, evt); }
function CallList2(obj, searchName, evt) { showOptions(obj, searchName, evt); }
