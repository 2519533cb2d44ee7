// The host page's script: the global functions the app calls through JS interop (busy indicators, device type,
// menus, drawers, theme mode, modals, drop-downs, toasts, file download). Modals, drop-downs and toasts
// are Bootstrap 5's; the few theme styles the shared UI relies on (menus, drawers, badges, icon glyphs) come first.
(function () {
    const style = document.createElement('style');
    style.textContent = `
        .indicator-progress { display: none; }
        [data-kt-indicator="on"] .indicator-progress { display: inline-block; }
        [data-kt-indicator="on"] .indicator-label { display: none; }
        .menu-sub-dropdown { display: none; position: absolute; top: 100%; right: 0; z-index: 105;
            background: var(--bs-body-bg); border: 1px solid var(--bs-border-color); border-radius: .475rem;
            box-shadow: 0 0 50px 0 rgba(82, 63, 105, .15); }
        .menu-sub-dropdown.show { display: flex; flex-direction: column; }
        .menu-item .menu-link { display: flex; align-items: center; padding: .5rem 1rem; cursor: pointer;
            color: var(--bs-body-color); text-decoration: none; }
        .menu-item .menu-link:hover { background: var(--bs-tertiary-bg); }
        [data-kt-drawer="true"] { position: fixed; top: 0; bottom: 0; right: 0; z-index: 110; width: min(500px, 100vw);
            overflow-y: auto; background: var(--bs-body-bg); transform: translateX(100%); transition: transform .3s;
            box-shadow: 0 0 30px rgba(0, 0, 0, .15); }
        [data-kt-drawer="true"][data-kt-drawer-direction="start"] { left: 0; right: auto; width: 265px; transform: translateX(-100%); }
        [data-kt-drawer="true"].drawer-on { transform: none; }
        @media (min-width: 992px) {
            #kt_aside { position: sticky; height: 100vh; transform: none; box-shadow: none; flex-shrink: 0; }
        }
        .flex-root { flex: 1; } .flex-column-fluid { flex: 1 0 auto; } .flex-row-fluid { flex: 1 auto; min-width: 0; }
        .scrolltop { display: none; }
        .badge-circle { border-radius: 50%; min-width: 1.6em; }
        .badge-danger { background: var(--bs-danger); color: #fff; }
        .symbol > img { width: 35px; height: 35px; border-radius: .475rem; background: var(--bs-secondary-bg); }
        .bullet-dot { display: inline-block; width: 6px; height: 6px; border-radius: 50%; }
        [data-bs-theme="dark"] .theme-light-show, [data-bs-theme="light"] .theme-dark-show { display: none; }
        .ki-duotone, .fas { font-style: normal; }
        .ki-abstract-14::before { content: "\\2630"; } .ki-basket::before, .ki-handcart::before { content: "\\1F6D2"; }
        .fa-globe::before { content: "\\1F310"; } .ki-night-day::before { content: "\\2600"; } .ki-moon::before { content: "\\263E"; }
        .ki-screen::before { content: "\\1F5B5"; } .ki-cross::before { content: "\\2715"; } .ki-trash::before { content: "\\1F5D1"; }
        .ki-home::before { content: "\\2302"; } .ki-filter::before { content: "\\2AF6"; } .ki-magnifier::before { content: "\\1F50D"; }
        .ki-pencil::before { content: "\\270E"; } .ki-plus::before { content: "+"; } .ki-arrows-circle::before { content: "\\21BB"; } .ki-exit-up::before { content: "\\2191"; }
    `;
    document.head.appendChild(style);
})();

window.indicator = {
    on: function (id) {
        const button = document.getElementById(id);
        if (button) {
            button.setAttribute('data-kt-indicator', 'on');
            button.disabled = true;
        }
    },
    off: function (id) {
        const button = document.getElementById(id);
        if (button) {
            button.removeAttribute('data-kt-indicator');
            button.disabled = false;
        }
    }
};

window.isDevice = function () {
    return /Mobi|Android|iPhone|iPad/i.test(navigator.userAgent) ? 'mobile' : 'desktop';
};

// Drawers ([data-kt-drawer]: the cart, the side menu on small screens) open from their toggle and close from their
// close button, a link inside them, or a click outside. One listener on the document serves markup rendered later.
window.KTComponents = {
    init: function () {
        if (window.KTComponents.ready) return;
        window.KTComponents.ready = true;
        document.addEventListener('click', function (e) {
            document.querySelectorAll('[data-kt-drawer="true"]').forEach(function (drawer) {
                const toggle = drawer.getAttribute('data-kt-drawer-toggle');
                const close = drawer.getAttribute('data-kt-drawer-close');
                if (toggle && e.target.closest(toggle)) {
                    drawer.classList.toggle('drawer-on');
                } else if ((close && e.target.closest(close)) || (drawer.contains(e.target) && e.target.closest('a[href], [data-kt-drawer-dismiss]'))) {
                    drawer.classList.remove('drawer-on');
                } else if (!drawer.contains(e.target) && document.body.contains(e.target)) {
                    drawer.classList.remove('drawer-on');
                }
            });
        });
        window.KTMenu.init();
    }
};

// Menus: a [data-kt-menu-trigger] opens the [data-kt-menu] beside it; a click elsewhere or on a menu link closes it.
window.KTMenu = {
    init: function () {
        if (window.KTMenu.ready) return;
        window.KTMenu.ready = true;
        document.addEventListener('click', function (e) {
            const trigger = e.target.closest('[data-kt-menu-trigger]');
            const menu = trigger ? trigger.parentElement.querySelector(':scope > [data-kt-menu="true"]') : null;
            document.querySelectorAll('[data-kt-menu="true"].show').forEach(function (open) {
                if (open !== menu && (!open.contains(e.target) || e.target.closest('a, [data-kt-menu-dismiss]'))) {
                    open.classList.remove('show');
                }
            });
            if (menu) {
                e.preventDefault();
                trigger.parentElement.style.position = 'relative';
                menu.classList.toggle('show');
            }
        });
    }
};

// Theme mode: light, dark or the system's, chosen from the menu's [data-kt-element="mode"] items and kept in
// local storage.
window.KTThemeMode = {
    apply: function (mode) {
        const dark = mode === 'dark' || (mode === 'system' && window.matchMedia('(prefers-color-scheme: dark)').matches);
        document.documentElement.setAttribute('data-bs-theme', dark ? 'dark' : 'light');
    },
    init: function () {
        window.KTThemeMode.apply(localStorage.getItem('data-bs-theme-mode') || 'light');
        if (window.KTThemeMode.ready) return;
        window.KTThemeMode.ready = true;
        document.addEventListener('click', function (e) {
            const item = e.target.closest('[data-kt-element="mode"]');
            if (item) {
                e.preventDefault();
                const mode = item.getAttribute('data-kt-value');
                localStorage.setItem('data-bs-theme-mode', mode);
                window.KTThemeMode.apply(mode);
            }
        });
    }
};

// The markets page re-initialises its widgets: its row menus.
window.KTAppMarkets = {
    init: function () {
        window.KTMenu.init();
    }
};

// Keeps a component's .NET reference, for scripts that hand an exported file back to it.
window.GLOBAL = {
    dotnetReference: null,
    SetDotnetReference: function (reference) {
        window.GLOBAL.dotnetReference = reference;
    },
    ExcelExportStream: function (base64) {
        return window.GLOBAL.dotnetReference.invokeMethodAsync('ExcelExportStream', base64);
    }
};

window.saveAsFile = function (filename, base64) {
    const link = document.createElement('a');
    link.download = filename;
    link.href = 'data:application/octet-stream;base64,' + base64;
    document.body.appendChild(link);
    link.click();
    link.remove();
};

// What the pages' base class (PageBase) calls: modals and drop-downs by element id, toasts.
window.pageBase = {
    openModal: function (id) {
        const element = document.getElementById(id);
        if (element) bootstrap.Modal.getOrCreateInstance(element).show();
    },
    closeModal: function (id) {
        const element = document.getElementById(id);
        if (element) bootstrap.Modal.getOrCreateInstance(element).hide();
    },
    hideDropDown: function (id) {
        const element = document.getElementById(id);
        if (!element) return;
        if (element.matches('[data-bs-toggle="dropdown"]')) {
            bootstrap.Dropdown.getOrCreateInstance(element).hide();
        } else {
            element.classList.remove('show');
        }
    },
    colours: { Success: 'success', Info: 'info', Warning: 'warning', Error: 'danger' },
    showToast: function (level, title, message) {
        let container = document.getElementById('page-toasts');
        if (!container) {
            container = document.createElement('div');
            container.id = 'page-toasts';
            container.className = 'toast-container position-fixed top-0 end-0 p-3';
            container.style.zIndex = 1100;
            document.body.appendChild(container);
        }
        const toast = document.createElement('div');
        toast.className = 'toast';
        toast.setAttribute('role', 'status');
        toast.innerHTML = '<div class="toast-header"><strong class="me-auto"></strong>' +
            '<button type="button" class="btn-close" data-bs-dismiss="toast" aria-label="Close"></button></div>' +
            '<div class="toast-body"></div>';
        toast.querySelector('.toast-header').classList.add('text-bg-' + (window.pageBase.colours[level] || 'secondary'));
        toast.querySelector('strong').textContent = title;
        toast.querySelector('.toast-body').textContent = message;
        container.appendChild(toast);
        toast.addEventListener('hidden.bs.toast', function () { toast.remove(); });
        bootstrap.Toast.getOrCreateInstance(toast).show();
    }
};
