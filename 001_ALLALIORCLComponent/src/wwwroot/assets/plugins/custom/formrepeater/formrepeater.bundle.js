// The product form imports this module for its discount rows; the rows are rendered by the page itself, so there is
// nothing for the module to set up.
export {};
