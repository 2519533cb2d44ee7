// Stand-in for the component library's script: the plain-HTML stand-ins run without script; helpers hang
// anything they need on this object.
window.sfStandIn = window.sfStandIn || {};
