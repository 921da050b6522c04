// Kalendarz wyboru daty dla pól dat formularza (tylko to, czego używa szablon edycji).

function Calendar(onSelect) {
    this.onSelect = onSelect;
    this.date = new Date();
    this.element = null;
}

Calendar.active = null;

Calendar.pad = function (n) {
    return (n < 10 ? '0' : '') + n;
};

// Formaty: %d dzień, %m miesiąc, %Y rok.
Calendar.printDate = function (date, format) {
    return format.replace('%d', Calendar.pad(date.getDate()))
        .replace('%m', Calendar.pad(date.getMonth() + 1))
        .replace('%Y', String(date.getFullYear()));
};

Calendar.parseDate = function (text, format) {
    var parts = (text || '').match(/\d+/g);
    var order = format.match(/%[dmY]/g);
    if (!parts || !order || parts.length < order.length) {
        return null;
    }
    var d = 1, m = 0, y = 0;
    for (var i = 0; i < order.length; i++) {
        var v = parseInt(parts[i], 10);
        if (order[i] === '%d') { d = v; } else if (order[i] === '%m') { m = v - 1; } else { y = v; }
    }
    var date = new Date(y, m, d);
    return isNaN(date.getTime()) ? null : date;
};

Calendar.prototype.create = function () {
    var el = document.createElement('div');
    el.className = 'calendar';
    el.style.position = 'absolute';
    document.body.appendChild(el);
    this.element = el;
};

Calendar.prototype.showAtElement = function (anchor) {
    if (Calendar.active && Calendar.active !== this) {
        Calendar.active.hide();
    }
    Calendar.active = this;
    var r = anchor.getBoundingClientRect();
    this.element.style.left = (r.left + window.pageXOffset) + 'px';
    this.element.style.top = (r.bottom + window.pageYOffset) + 'px';
    this.element.style.display = 'block';
    this.render();
};

Calendar.prototype.hide = function () {
    if (this.element && this.element.parentNode) {
        this.element.parentNode.removeChild(this.element);
    }
    if (Calendar.active === this) {
        Calendar.active = null;
    }
};

Calendar.prototype.setDate = function (date) {
    this.date = date || new Date();
};

Calendar.prototype.moveMonth = function (delta) {
    this.date = new Date(this.date.getFullYear(), this.date.getMonth() + delta, 1);
    this.render();
};

Calendar.prototype.render = function () {
    var self = this;
    var y = this.date.getFullYear(), m = this.date.getMonth();
    var html = '<table><tr>' +
        '<td class="nav" data-move="-12" title="' + Calendar._TT.PREV_YEAR + '">&laquo;</td>' +
        '<td class="nav" data-move="-1" title="' + Calendar._TT.PREV_MONTH + '">&lsaquo;</td>' +
        '<td colspan="3" class="title">' + Calendar._MN[m] + ' ' + y + '</td>' +
        '<td class="nav" data-move="1" title="' + Calendar._TT.NEXT_MONTH + '">&rsaquo;</td>' +
        '<td class="nav" data-move="12" title="' + Calendar._TT.NEXT_YEAR + '">&raquo;</td></tr><tr>';
    for (var i = 0; i < 7; i++) {
        html += '<th>' + Calendar._SDN[(i + Calendar._FD) % 7] + '</th>';
    }
    html += '</tr><tr>';
    var first = (new Date(y, m, 1).getDay() - Calendar._FD + 7) % 7;
    var days = new Date(y, m + 1, 0).getDate();
    for (i = 0; i < first; i++) {
        html += '<td></td>';
    }
    for (var d = 1; d <= days; d++) {
        if ((first + d - 1) % 7 === 0 && d > 1) {
            html += '</tr><tr>';
        }
        html += '<td class="day" data-day="' + d + '">' + d + '</td>';
    }
    html += '</tr><tr><td colspan="7" class="nav" data-close="1">' + Calendar._TT.CLOSE + '</td></tr></table>';
    this.element.innerHTML = html;
    this.element.onclick = function (e) {
        var t = e.target;
        if (t.getAttribute('data-move')) {
            self.moveMonth(parseInt(t.getAttribute('data-move'), 10));
        } else if (t.getAttribute('data-day')) {
            self.hide();
            self.onSelect(new Date(y, m, parseInt(t.getAttribute('data-day'), 10)));
        } else if (t.getAttribute('data-close')) {
            self.hide();
        }
    };
};
