// Stand-in for the component library's script: the plain-HTML stand-ins run without script; helpers hang
// anything they need on this object.
window.sfStandIn = window.sfStandIn || {};
// A file made on the server, handed to the browser as a download.
window.sfStandIn.download = function (name, base64) {
    const link = document.createElement('a');
    link.download = name;
    link.href = 'data:application/octet-stream;base64,' + base64;
    document.body.appendChild(link);
    link.click();
    link.remove();
};
